/*
 * Maps named requests to JSON answers and sends authenticated HTTP calls to the service address
 * held in the shared RdpManagement session. RequestParser gives each known function name a fixed
 * JSON answer and turns any exception into an error JSON object. ValneVexRequest first calls the
 * service's auth endpoint with the session's cookie container. It then issues the GET, POST or
 * DELETE call and returns the body, or "{}" when the body is blank. GetLastSessionConnectionBroker
 * reads the cached users XML for the last resource the session user opened and asks RdpManagement
 * for that resource's broker.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.UI;
using Dorneria.Desktop.Core.Declarations;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;
using System.Xml;
using HtmlAgilityPack;

namespace Dorneria.Desktop.Core
{
    public static class ValneVexGate
    {
        /// <summary>
        /// An unknown function name keeps the answer from EndpointEngineGate.emptyJSONAnswer(), and
        /// every listed name yields "{}". killUserSession returns from inside the switch, skipping
        /// the final return but giving the same text.
        /// </summary>
        public static string RequestParser(string functionName, string requestParameters)
        {
            string jsonResult = EndpointEngineGate.emptyJSONAnswer();

            try
            {
                switch (functionName)
                {
                    case "getRemoteResources":
                        jsonResult = "{}";
                        break;
                    case "killUserSession":
                        //Return right away for this particular entrypoint
                        return "{}";

                    case "loggedUserInfo":
                        jsonResult = "{}";
                        break;
                    case "changePassword":
                        jsonResult = "{}";
                        break;
                    case "sendLog":
                        jsonResult = "{}";
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                // CR-LF pairs become spaces and double quotes become single quotes, so the message
                // can sit inside the hand-built JSON string below.
                string errorMessage = ex.Message.Replace("\r\n", " ").Replace("\"", "'");
                jsonResult = "{ \"exceptionOccurred\" : true , \"userMessage\" : \"An error occurred and the operation failed.\" , \"exceptionMessage\" : \"" + errorMessage + "\"}";
                // The label and the raw requestParameters are kept as separate entries in the
                // logged input.
                string[] inputData = new string[] { "functionName = " + functionName, "requestParameters = ", requestParameters };
                ErrorHandling.LogInformation(ErrorHandling.Severity.Error, "ValneVexGate.RequestParser", ex, inputData, "");
            }

            return jsonResult;
        }

        /// <summary>
        /// Needs RdpManagement.Session with DomainInfo.valnevexUrl and ValneVexCookies set. The GET
        /// to the auth endpoint must succeed, or EnsureSuccessStatusCode throws to the caller. Any
        /// cookies it returns go into the shared container and are sent with the second request.
        /// For base U and requestAddress "user/info", this calls U/auth and then U/user/info. The
        /// second response's status is not checked.
        /// </summary>
        public static async Task<string> ValneVexRequest(string requestAddress, ValneVexCallType requestType = ValneVexCallType.Get, string callContent = "")
        {
            string jsonResult = "";

            //Connect to ADFS
            using (HttpClientHandler handler = new HttpClientHandler())
            {
                using (HttpClient client = new HttpClient(handler))
                {
                    // The limit is one minute per request, and a timeout reaches the caller as an
                    // exception.
                    client.Timeout = new TimeSpan(0, 1, 00);
                    // The container is set on the handler before the first send, because handler
                    // settings cannot change once a request has started. Both requests share and
                    // update this container.
                    handler.CookieContainer = RdpManagement.Session.ValneVexCookies;

                    ErrorHandling.LogInformation(ErrorHandling.Severity.Info, "ValneVexGate.ValneVexRequest", null, null,
                        string.Format("ADFS Request.  Timeout: {0} secs.", client.Timeout.TotalSeconds));
                    HttpRequestMessage loginRequest = new HttpRequestMessage()
                    {
                        RequestUri = new Uri(string.Format("{0}/auth", RdpManagement.Session.DomainInfo.valnevexUrl)),
                        Method = HttpMethod.Get,

                    };

                    (await client.SendAsync(loginRequest, HttpCompletionOption.ResponseHeadersRead)).EnsureSuccessStatusCode();
                    ErrorHandling.LogInformation(ErrorHandling.Severity.Info, "ValneVexGate.ValneVexRequest", null, null, "Valnevex user details request");

                    HttpRequestMessage valneVexRequest = new HttpRequestMessage()
                    {
                        RequestUri = new Uri(String.Format("{0}/{1}", RdpManagement.Session.DomainInfo.valnevexUrl, requestAddress)),
                    };

                    switch (requestType)
                    {
                        case Declarations.ValneVexCallType.Get:
                            valneVexRequest.Method = HttpMethod.Get;
                            HttpResponseMessage getResponse = await client.SendAsync(valneVexRequest);
                            jsonResult = getResponse.Content.ReadAsStringAsync().Result;
                            break;
                        case Declarations.ValneVexCallType.Post:
                            valneVexRequest.Method = HttpMethod.Post;
                            valneVexRequest.Content = new StringContent(callContent, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
                            // Post sends a new JSON-typed body to the same address. The
                            // form-encoded content set on valneVexRequest just above is never
                            // sent.
                            HttpResponseMessage postResponse = await client.PostAsync(String.Format("{0}/{1}", RdpManagement.Session.DomainInfo.valnevexUrl, requestAddress), new StringContent(callContent, System.Text.Encoding.UTF8, "application/json"));
                            jsonResult = postResponse.Content.ReadAsStringAsync().Result;
                            break;
                        case Declarations.ValneVexCallType.Delete:
                            valneVexRequest.Method = HttpMethod.Delete;
                            HttpResponseMessage deleteResponse = await client.SendAsync(valneVexRequest);
                            jsonResult = deleteResponse.Content.ReadAsStringAsync().Result;
                            break;
                    }

                }
            }

            // Covers a requestType outside the three cases as well as a blank body, and both
            // return "{}".
            if (String.IsNullOrWhiteSpace(jsonResult))
                jsonResult = "{}";

            return jsonResult;
        }

        /// <summary>
        /// Returns "not available" in each of these cases: a cached node is missing, the hardware
        /// stack is not among the user's assigned resources, or no resource there has the cached
        /// name. An empty or malformed cache makes LoadXml throw, and this method does not catch
        /// that.
        /// </summary>
        private static string GetLastSessionConnectionBroker()
        {
            XmlDocument cachedUsers = new XmlDocument();
            cachedUsers.LoadXml(Properties.Settings.Default.UsersCache);
            // XPath allows whitespace between steps, so the space before /HardwareStack still
            // matches the child element.
            string hardwareStack = cachedUsers.SelectSingleNode("//User[@Name = \"" + RdpManagement.Session.Credentials.userName + "\"]/LastAccessedResource /HardwareStack")?.InnerText;
            string remoteResource = cachedUsers.SelectSingleNode("//User[@Name = \"" + RdpManagement.Session.Credentials.userName + "\"]/LastAccessedResource /ResourceName")?.InnerText;

            if (hardwareStack != null && remoteResource != null && RdpManagement.Session.ConnectInfo.userAssignedResources.ContainsKey(hardwareStack))
            {
                UserRemoteResources matchingResource = RdpManagement.Session.ConnectInfo.userAssignedResources[hardwareStack].resources.FirstOrDefault(resourcePointer => resourcePointer.resourceName == remoteResource);

                if (matchingResource != null)
                {
                    return RdpManagement.SearchForBroker(matchingResource.RDPFile);
                }
            }

            return "not available";
        }
    }
}
