// Shared by every screen: the bridge to the App (window.external), the answers it sends through
// resultInjection, and the bar with the Base texts.
var handlers = {};

function request(functionName, parameters) {
    return window.external.OperationRequest(functionName, parameters || '');
}

function requestAsync(functionName, parameters, isValneVexJob) {
    window.external.TransientAsyncOperationRequest(functionName, parameters || '', !!isValneVexJob);
}

function parse(json) {
    try {
        return JSON.parse(json);
    } catch (e) {
        return json;
    }
}

function resultInjection(functionName, json) {
    if (handlers[functionName]) {
        handlers[functionName](parse(json));
    }
}

function show(id, value) {
    document.getElementById(id).innerText = value == null ? '' : value;
}

function go(screen) {
    window.external.NavigateTo(screen);
}

// Each element whose id is "t-" and a text key gets that text of the screen's group.
function setUp(group) {
    window.external.OrphanThreadsCleanup();
    var texts = parse(request('getStaticText', group));
    for (var key in texts) {
        var element = document.getElementById('t-' + key);
        if (element) {
            element.innerText = texts[key];
        }
    }
    var base = parse(request('getStaticText', 'Base'));
    var buttons = [
        [base.help, function () { go('Support.html'); }],
        [base.shutdown, function () { request('shutdownDevice'); }],
        [base.restart, function () { request('rebootDevice'); }],
        [base.reconnect, function () { request('reconnectRdp'); }],
        ['\u266B', function () { request('audioSettings'); }],
        ['\u25A3', function () { request('displaySettings'); }]
    ];
    var bar = document.createElement('div');
    for (var i = 0; i < buttons.length; i++) {
        var button = document.createElement('button');
        button.innerText = buttons[i][0];
        button.onclick = buttons[i][1];
        bar.appendChild(button);
    }
    document.body.insertBefore(bar, document.body.firstChild);
    return texts;
}
