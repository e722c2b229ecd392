/*
 * Hosts the web-based screens in a WPF browser control and links them to native code. Page script
 * calls NativeAssets either for an immediate answer or to start background threads. Those threads
 * put results into two shared static collections: a keyed dictionary that is re-sent repeatedly,
 * and a queue whose entries are sent once each. A BackgroundWorker drains both and has the UI
 * thread pass each name/JSON pair to the page's resultInjection function. OrphanThreadsCleanup
 * rotates a shared window id and empties both collections, which ends earlier polling.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.ComponentModel;
using Dorneria.Desktop.Core.Implementations;
using System.Diagnostics;
using Dorneria.Desktop.Core;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;

namespace Dorneria.Desktop.App
{
    public partial class MainWindow
    {

        #region Backend

        public bool DoStartupHealthCheck { get; set; }

        /// <summary>
        /// Set by HealthCheckCompleted so the switch from the health-check page to login happens
        /// only once.
        /// </summary>
        public bool DoStartupHealthCheckCompleted { get; set; }

        /// <summary>
        /// Reads the device transform of the window's presentation source, so it is usable only
        /// once the window is shown, as in Window_Loaded. M11 and M22 are 1.0 at 96 DPI and 1.5 at
        /// 144 DPI, so any scaling above 100% on either axis counts as high DPI.
        /// </summary>
        public bool IsHighDpi
        {
            get
            {
                var transformToDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                var dpiWidthFactor = transformToDevice.M11;
                var dpiHeightFactor = transformToDevice.M22;
                return (dpiWidthFactor > 1.0 || dpiHeightFactor > 1.0);
            }
        }

        /// <summary>
        /// Picks the first page from the setting and exposes a NativeAssets instance to page script
        /// as window.external. It then subscribes to the idle-time events and starts the background
        /// pump.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            DoStartupHealthCheck = Properties.Settings.Default.DoStartupHealthCheck;
            if (DoStartupHealthCheck) NavigateTo("HealthCheck.html"); else NavigateTo("Login.html");
            MainApplication.ObjectForScripting = new NativeAssets(this);
            ActivityWatcher.IdleTimeExceeded += ActivityWatcher_IdleTimeExceeded;
            ActivityWatcher.IdleTimeWarningExceeded += ActivityWatcher_IdleTimeWarningExceeded;
            AsyncScreenSocket(MainApplication);
        }

        private void ActivityWatcher_IdleTimeWarningExceeded(object sender, System.EventArgs e)
        {
            // Gives the minutes left between the warning and sign-out. With a 900 s timeout and a
            // 600 s warning, 300 s gives 5. Math.Round uses banker's rounding, so 150 s gives 2.5,
            // shown as 2.
            var secondsRemaining = ActivityWatcher.IdleTimeOutSeconds - ActivityWatcher.IdleTimeOutWarningSeconds;
            var mins = Math.Round(TimeSpan.FromSeconds(secondsRemaining).TotalMinutes, 0);
            // Dispatcher.Invoke runs the page call on the UI thread that owns the browser control,
            // whatever thread raised the event.
            this.Dispatcher.Invoke(() =>
            {
                InvokeClientScript(new object[] {
                                        "timeoutWarningThreshholdExceeded",
                                        $"{{\"timeRemaining\" : \"{mins} minutes\"}}"});
            });

        }

        private void ActivityWatcher_IdleTimeExceeded(object sender, System.EventArgs e)
        {
            // The page is told only after SignOut returns.
            RdpManagement.SignOut();
            this.Dispatcher.Invoke(() =>
            {
                InvokeClientScript(new object[] {
                                        "timeoutThreshholdExceeded",
                                        "{}"});
            });
        }

        public void AsyncScreenSocket(WebBrowser MainApplication)
        {
            // Results reach the page only through ReportProgress, whose ProgressChanged event is
            // raised on the thread that called RunWorkerAsync, here the UI thread.
            var socketWorker = new BackgroundWorker() { WorkerReportsProgress = true };

            socketWorker.DoWork += (o, args) =>
            {
                var worker = o as BackgroundWorker;
                var removableKeys = new List<string>();
                // The loop never exits. Each pass re-sends every persistent entry and then drains
                // the transient queue, so a pass takes about one second plus 100 ms per transient
                // item.
                while (true)
                {
                    string[] arguments = null;

                    //Property updates

                    removableKeys.Clear();

                    foreach (var item in NativeAssets.persistentAsyncCalls)
                    {
                        arguments = new string[] { item.Key, item.Value };
                        worker.ReportProgress(99, arguments);

                        // A persistent entry reporting a failed result is sent in the pass that
                        // finds it, then removed after the pause instead of being re-sent every
                        // cycle.
                        if (item.Value.Contains("\"result\" : \"failed\""))
                        {
                            removableKeys.Add(item.Key);
                        }
                    }

                    Thread.Sleep(500);

                    foreach (var item in removableKeys)
                    {
                        NativeAssets.persistentAsyncCalls.TryRemove(item, out _);

                    }

                    //Action calls

                    while (NativeAssets.transientAsyncCalls.Count > 0)
                    {
                        arguments = new string[2];
                        var transientCall = new KeyValuePair<string, string>();

                        // TryDequeue fails only if something else, such as OrphanThreadsCleanup,
                        // emptied the queue after the Count check; the loop then re-checks Count.
                        if (!NativeAssets.transientAsyncCalls.TryDequeue(out transientCall))
                            continue;

                        arguments[0] = transientCall.Key;
                        arguments[1] = transientCall.Value;
                        worker.ReportProgress(99, arguments);
                        Thread.Sleep(100);
                    }

                    Thread.Sleep(500);
                }
            };

            socketWorker.ProgressChanged += (o, arguments) =>
            {
                // Only UserState, the name/JSON pair, is used; the percentage passed to
                // ReportProgress is ignored.
                InvokeClientScript((object[])arguments.UserState);
            };

            socketWorker.RunWorkerCompleted += (o, args) =>
            {
            };
            socketWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Script errors are traced and logged under the label MainWindow.AsyncScreenSocket
        /// whichever method called, and are not rethrown.
        /// </summary>
        public void InvokeClientScript(Object[] args)
        {
            try
            {
                MainApplication.InvokeScript("resultInjection", args);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                ErrorHandling.LogInformation(ErrorHandling.Severity.Critical,
                    "MainWindow.AsyncScreenSocket", e);
            }
        }

        public void NavigateTo(string htmlFile)
        {
            var url = htmlFile;
            // A string starting with http (which includes https) is used unchanged. Anything else
            // is taken as a file under Views\markup beside the executable, so Login.html becomes
            // <BaseDirectory>Views\markup\Login.html.
            if (!htmlFile.StartsWith("http"))
            {
                url = AppDomain.CurrentDomain.BaseDirectory + $@"Views\markup\{htmlFile}";
            }

            MainApplication.Navigate(new Uri(url, UriKind.Absolute));
        }

        public void HealthCheckCompleted()
        {
            // Only the first call after a startup health check moves to the login page. Later
            // calls, or any call when the check was off, do nothing.
            if (DoStartupHealthCheck && !DoStartupHealthCheckCompleted)
            {
                DoStartupHealthCheckCompleted = true;
                NavigateTo("Login.html");
            }
        }

        #endregion

        #region ThinClient

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On scaled displays the window, grid and browser are set to 320 by 400, with the
            // browser 12 units narrower than the window.
            if (IsHighDpi)
            {
                var Width = 320;
                var Height = 400;
                this.Width = Width;
                this.Height = Height;
                MainApplication.Width = Width - 12;
                grid.Width = Width;
                MainApplication.Height = Height;
                grid.Height = Height;
            }

            if (DorneriaApp.IsThinClient)
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                // Clears only the system-menu bit from the window style, which removes the
                // title-bar menu and close button. The current style is read first so every other
                // bit is kept.
                _ = SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            }

        }

        #endregion 

    }

    /// <summary>
    /// ComVisible is required for the browser control to expose this object to page script. Every
    /// field except the window reference is static, so all instances share them.
    /// </summary>
    [ComVisible(true)]
    public class NativeAssets
    {
        private MainWindow _MainWindow;

        public NativeAssets(MainWindow mainWindow)
        {
            _MainWindow = mainWindow;
        }

        #region Dual bridge API methods

        public void SendIntraScreenData(string jsonString)
        {
            pageInnerBridge = jsonString;
        }

        /// <summary>
        /// A one-slot hand-off between pages: reading returns the last value sent and resets it to
        /// "". A second read therefore yields "", and a read before any send yields null.
        /// </summary>
        public string RetrieveIntraScreenData()
        {
            var currentString = pageInnerBridge;
            pageInnerBridge = "";
            return currentString;
        }
        #endregion

        #region Main Backbone Bridges API

        public static string pageInnerBridge;
        /// <summary>
        /// Each polling thread captures windowId when it starts; replacing the id in
        /// OrphanThreadsCleanup is what ends those threads.
        /// </summary>
        private static string windowId;
        public static ConcurrentDictionary<string, string> persistentAsyncCalls = new ConcurrentDictionary<string, string>();
        public static ConcurrentQueue<KeyValuePair<string, string>> transientAsyncCalls = new ConcurrentQueue<KeyValuePair<string, string>>();

        /// <summary>
        /// Answers page script synchronously. closeApp and ResetLogo return "", isThinClientMode
        /// returns "true" or else a localized message, and any other name goes to
        /// EndpointEngineGate with the transient queue.
        /// </summary>
        public string OperationRequest(string functionName, string requestParameters)
        {
            var returnData = "";

            switch (functionName)
            {
                case "getProfile":
                    returnData = new JavaScriptSerializer().Serialize(DorneriaApp.GetProfile());
                    break;
                case "getStaticText":
                    returnData = LanguageSupport.GetStaticTexts(requestParameters);
                    break;
                case "isThinClientMode":
                    if (Properties.Settings.Default.IsThinClient)
                    {
                        returnData = "true";
                    }
                    else
                    {
                        returnData = LanguageSupport.GetSingleStaticText("Internet_login_fail");
                    }

                    break;
                case "closeApp":
                    _MainWindow.Close();
                    break;
                case "ResetLogo":
                    // DownloadLogo is not awaited, so this returns before the download finishes
                    // and its outcome never reaches the page.
                    DownloadLogo("https://portal.example/content/images/BrandLogo.svg");
                    break;

                default:

                    returnData = EndpointEngineGate.RequestParser(functionName, requestParameters, transientAsyncCalls);
                    break;

            }

            return returnData;
        }
        public static async Task DownloadLogo(string szImageURL)
        {
            var szLocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + '\\' + "SelviFen LLC\\SelviFen\\Logos\\";
            System.IO.Directory.CreateDirectory(szLocalAppData);

            using (var client = new HttpClient())
            {
                try
                {
                    var data = await client.GetByteArrayAsync(szImageURL);
                    System.IO.File.WriteAllBytes(szLocalAppData + "\\full-logo.svg", data);
                }
                catch (Exception ex)
                {
                    // Download failures are written to the console and swallowed.
                    System.Console.WriteLine("An error occurred: " + ex.Message);
                }
            }
            // Runs whether or not the download succeeded, overwriting the destination file if it
            // exists.
            System.IO.File.Copy(szLocalAppData + "BlPoweredBy.svg", szLocalAppData + "PoweredBy2.svg", true);
        }

        /// <summary>
        /// Starts a background thread that keeps one result current in persistentAsyncCalls. Only
        /// getAvailableWirelessNetworks is handled; any other name ends the thread without making a
        /// request.
        /// </summary>
        public void PersistentAsyncOperationRequest(string functionName, string requestParameters)
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                var currentId = windowId;
                Thread.CurrentThread.IsBackground = true;
                var disqualified = false;

                // The first result is stored at once, adding or replacing the entry, and a failed
                // first result skips polling.
                if (functionName == "getAvailableWirelessNetworks")
                {
                    var result = EndpointEngineGate.RequestParser(functionName, requestParameters, transientAsyncCalls);
                    if (!persistentAsyncCalls.TryAdd("getAvailableWirelessNetworks", result))
                    {
                        persistentAsyncCalls["getAvailableWirelessNetworks"] = result;
                    }
                    disqualified = result.Contains("\"result\" : \"failed\"");
                }
                else
                {
                    disqualified = true;
                }

                // Polls every 3 s while the captured window id is unchanged, storing each result
                // under the wireless-networks key, and stops on a failed result. A request already
                // running when the id changes still writes its result.
                while ((currentId == windowId) && !disqualified)
                {
                    Thread.Sleep(3000);
                    var result = EndpointEngineGate.RequestParser(functionName, requestParameters, transientAsyncCalls);
                    persistentAsyncCalls["getAvailableWirelessNetworks"] = result;
                    if (result.Contains("\"result\" : \"failed\""))
                    {
                        disqualified = true;
                        break;
                    }
                }
            }));
            th.Start();
        }

        /// <summary>
        /// Runs one request on a background thread and enqueues its results so the pump sends each
        /// one once. isValneVexJob sends functions not named below to ValneVexGate instead of
        /// EndpointEngineGate.
        /// </summary>
        public void TransientAsyncOperationRequest(string functionName, string requestParameters, bool isValneVexJob = false)
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                var currentId = windowId;
                Thread.CurrentThread.IsBackground = true;
                var result = string.Empty;

                switch (functionName)
                {
                    case "performHealthChecks":

                        // The first three tests gate the rest: each result is enqueued, and one
                        // without "passed test" stops the sequence. If the LAN test fails, only
                        // status A is sent; once test C passes, D, E and F all run.
                        result = EndpointEngineGate.RequestParser("testLANConnection", requestParameters, transientAsyncCalls);
                        transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("updateHealthCheckStatusA", result));
                        if (!result.Contains("passed test")) break;

                        result = EndpointEngineGate.RequestParser("testInternetConnection", requestParameters, transientAsyncCalls);
                        transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("updateHealthCheckStatusB", result));
                        if (!result.Contains("passed test")) break;

                        result = EndpointEngineGate.RequestParser("testDorneriaConnection", requestParameters, transientAsyncCalls);
                        transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("updateHealthCheckStatusC", result));
                        if (!result.Contains("passed test")) break;

                        result = EndpointEngineGate.RequestParser("testDorneriaLatency", requestParameters, transientAsyncCalls);
                        transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("updateHealthCheckStatusD", result));

                        result = EndpointEngineGate.RequestParser("testDorneriaDownloadBandwidth", requestParameters, transientAsyncCalls);
                        transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("updateHealthCheckStatusE", result));

                        result = EndpointEngineGate.RequestParser("testDorneriaUploadBandwidth", requestParameters, transientAsyncCalls);
                        transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("updateHealthCheckStatusF", result));

                        break;

                    case "getAppSettings":
                        result = new JavaScriptSerializer().Serialize(DorneriaApp.GetAppSettings());

                        transientAsyncCalls.Enqueue(new KeyValuePair<string, string>(functionName, result));
                        break;

                    default:

                        if (isValneVexJob)
                        {
                            result = ValneVexGate.RequestParser(functionName, requestParameters);
                            transientAsyncCalls.Enqueue(new KeyValuePair<string, string>(functionName, result));
                        }
                        else
                        {
                            result = EndpointEngineGate.RequestParser(functionName, requestParameters, transientAsyncCalls);
                            transientAsyncCalls.Enqueue(new KeyValuePair<string, string>(functionName, result));
                        }

                        break;
                }
            }));
            th.Start();
        }

        public void OrphanThreadsCleanup()
        {
            // A new id ends every polling thread started before this call, and emptying both
            // collections keeps their stale results from being pushed to the next page.
            windowId = Guid.NewGuid().ToString();
            persistentAsyncCalls.Clear();
            var removedCall = new KeyValuePair<string, string>();
            while (transientAsyncCalls.Count > 0) transientAsyncCalls.TryDequeue(out removedCall);
        }

        public void HealthCheckCompleted()
        {
            _MainWindow.HealthCheckCompleted();
        }

        public void NavigateTo(string htmlFile)
        {
            _MainWindow.NavigateTo(htmlFile);
        }

        public void SaveToLocalStorage(string attributeName, string stringValue)
        {
            switch (attributeName)
            {
                case "LoginUsername":
                    Properties.Settings.Default.LoginUsername = stringValue;
                    break;

                case "RemoteResourcesCache":
                    Properties.Settings.Default.ResourcesCache = stringValue;

                    break;
            }

            // Settings are saved even when the name matches neither case.
            Properties.Settings.Default.Save();
        }

        public string ReadFromLocalStorage(string attributeName)
        {
            var retValue = "";
            switch (attributeName)
            {
                case "LoginUsername":
                    retValue = Properties.Settings.Default.LoginUsername;
                    break;
                case "RemoteResourcesCache":
                    retValue = Properties.Settings.Default.ResourcesCache;
                    // Reading the resource cache also passes its value to EndpointEngineGate;
                    // unknown names return "".
                    EndpointEngineGate.RequestParser("updateRemoteResourcesStack", retValue, transientAsyncCalls);
                    break;
            }

            return retValue;
        }

        #endregion

    }
}
