/*
 * Dispatches named requests to the desktop core's network, remote desktop, health check, hardware
 * and logging routines, and returns each result as a JSON string. RequestParser is the entry
 * point. It switches on the function name, deserializes requestParameters where a case needs
 * input, and runs the call synchronously. It then serializes the outcome with JavaScriptSerializer
 * or with the two small answer builders at the end. An exception from any case is caught, logged
 * through ErrorHandling with password values blanked, and turned into a hand-built failure object.
 * transientAsyncCalls is only handed on to the login call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Dorneria.Desktop.Core.Declarations;
using static Dorneria.Desktop.Core.Declarations.NetworkEntities;

using Newtonsoft.Json;
using RestSharp;
using System.Web.Script.Serialization;

namespace Dorneria.Desktop.Core
{
    public static class EndpointEngineGate
    {
        public static String RequestParser(String functionName, String requestParameters, ConcurrentQueue<KeyValuePair<String, String>> transientAsyncCalls)
        {
            // Starts empty, so a function name that matches no case returns an empty string rather
            // than JSON, as do audioSettings and displaySettings.
            String jSONResponse = "";
            
            try
            {
                // The identifier includes the function name, so ErrorHandling counts each function
                // separately. From the sixth call of the same function onward, this debug log
                // sleeps before returning, which delays the request itself.
                ErrorHandling.LogInformation(ErrorHandling.Severity.Debug, "EndpointEngineGate.RequestParser: " + functionName);

                switch (functionName)
                {
                    case "getNetworkInterfaces":
                        jSONResponse = new JavaScriptSerializer().Serialize(NetworkManagement.GetInterfacesInformation());
                        break;
                    case "doMfaEnrollment":
                        RdpManagement.DoMfaEnrollment();
                        jSONResponse = emptyJSONAnswer();
                        break;
                    case "doLogin":
                        // GetAwaiter().GetResult() blocks until login completes and rethrows a
                        // failure unwrapped, so the catch below receives the login's own exception
                        // message.
                        jSONResponse = new JavaScriptSerializer().Serialize(RdpManagement.DoLogin(
                            requestParameters,
                            transientAsyncCalls,
                            false,
                            "DEVSTACK").ConfigureAwait(true).GetAwaiter().GetResult());
                        break;
                    case "getCachedRemoteResources":
                        jSONResponse = RdpManagement.GetCollectionsAvailable();
                        break;
                    case "getAvailableWirelessNetworks":
                        jSONResponse = new JavaScriptSerializer().Serialize(NetworkManagement.GetAvailableWirelessNetworks());
                        break;
                    case "connect2WirelessNetwork":
                        // networkName and Password are read from the posted JSON object; the
                        // connection call produces no value, so an empty answer follows.
                        NetworkCredentials selectedWirelessNetwork = new JavaScriptSerializer().Deserialize<NetworkCredentials>(requestParameters);
                        NetworkManagement.PerformNetworkConnection(selectedWirelessNetwork.networkName, selectedWirelessNetwork.Password);
                        jSONResponse = emptyJSONAnswer();
                        break;
                    case "signout":
                        RdpManagement.SignOut();
                        jSONResponse = emptyJSONAnswer();
                        break;
                    case "connectRdp":
                        RemoteDesktopConnectionInfo resourceConnInfo = new JavaScriptSerializer().Deserialize<RemoteDesktopConnectionInfo>(requestParameters);
                        // The string ConnectRdp returns is placed inside the result field exactly
                        // as given, with no escaping.
                        jSONResponse = customJSONAnswer("result", RdpManagement.ConnectRdp(resourceConnInfo.stackUrl, resourceConnInfo.resourceName));
                        break;
                    case "reconnectRdp":
                        RdpManagement.reconnectRdp();
                        jSONResponse = emptyJSONAnswer();
                        break;
                    case "testLANConnection":
                        jSONResponse = new JavaScriptSerializer().Serialize(HealthChecks.TestLANConnection());
                        break;
                    case "testInternetConnection":
                        jSONResponse = new JavaScriptSerializer().Serialize(HealthChecks.TestInternetConnection());
                        break;
                    case "testDorneriaConnection":
                        jSONResponse = new JavaScriptSerializer().Serialize(HealthChecks.TestDorneriaConnection());
                        break;
                    case "testDorneriaLatency":
                        jSONResponse = new JavaScriptSerializer().Serialize(HealthChecks.TestDorneriaLatency());
                        break;
                    case "testDorneriaDownloadBandwidth":
                        Task<ConnectivityTest> downloadTestTask = HealthChecks.TestDorneriaDownloadBandwidth();
                        // .Result blocks until the test finishes and wraps a failure in
                        // AggregateException, so exceptionMessage then carries the wrapper's
                        // message rather than the inner one, unlike doLogin.
                        jSONResponse = new JavaScriptSerializer().Serialize(downloadTestTask.Result);
                        break;
                    case "testDorneriaUploadBandwidth":
                        Task<ConnectivityTest> uploadTestTask = HealthChecks.TestDorneriaUploadBandwidth();
                        jSONResponse = new JavaScriptSerializer().Serialize(uploadTestTask.Result);
                        break;
                    case "audioSettings":
                        // runCmdCommand starts the program and returns at once, so the caller gets
                        // its empty answer before the settings window appears.
                        runCmdCommand("MMSYS.CPL");
                        jSONResponse = "";
                        break;
                    case "displaySettings":
                        runCmdCommand("DisplaySwitch.exe");
                        jSONResponse = "";
                        break;
                    case "shutdownDevice":
                        HardwareManagement.DevicePowerOptions(HardwareManagement.PowerOption.Shutdown);
                        jSONResponse = emptyJSONAnswer();
                        break;
                    case "rebootDevice":
                        HardwareManagement.DevicePowerOptions(HardwareManagement.PowerOption.Reboot);
                        jSONResponse = emptyJSONAnswer();
                        break;
                    case "coldStartTests":
                        jSONResponse = customJSONAnswer("result", HealthChecks.ColdStartTests());
                        break;
                    case "updateRemoteResourcesStack":
                        // With no parameters the session's assigned resources are left untouched
                        // and only the empty answer is returned.
                        if (requestParameters != null)
                        {
                            List<RDPCacheParser> cachedResources = new JavaScriptSerializer().Deserialize<List<RDPCacheParser>>(requestParameters);
                            // First throws when no cached entry belongs to the signed-in user, and
                            // ToDictionary throws on a repeated key. Either way the failure answer
                            // is returned and the session keeps its previous dictionary, because
                            // the assignment happens only after both succeed.
                            RdpManagement.Session.ConnectInfo.userAssignedResources =
                                cachedResources.First(cachedCell => cachedCell.user == RdpManagement.Session.Credentials.fullQualifiedUsername)
                                           .remoteResources.ToDictionary(x => x.Key, x => x.Value);
                        }
                        jSONResponse = emptyJSONAnswer();
                        break;
                    case "isConnectionAcceptable":
                        // The answer is "no" when a connection failure is reported, otherwise
                        // "yes".
                        if (NetworkManagement.ConnectionFailure())
                            jSONResponse = customJSONAnswer("result", "no");
                        else
                            jSONResponse = customJSONAnswer("result", "yes");
                        break;
                    case "getEventLog":
                        // Convert.ToInt32 turns a null parameter into 0 and throws FormatException
                        // on non-numeric text. The number is the 1-based log entry index that
                        // GetLogItem expects.
                        List<List<String>> logItems =
                            ErrorHandling.GetLogItem(Convert.ToInt32(requestParameters));
                        jSONResponse = new JavaScriptSerializer().Serialize(logItems);
                        break;
                    case "getApplicationStatus":
                        UserSession applicationStatus = RdpManagement.GetCurrentLoggedUserInformation();
                        jSONResponse = new JavaScriptSerializer().Serialize(applicationStatus);
                        break;
                }
            }
            catch (Exception rawException)
            {
                // Writes the full exception to trace listeners before any message formatting, so
                // nothing is lost to the replacements below.
                Trace.WriteLine(rawException);

                // Exception message must not contain new lines or double quotes, and its backslashes are doubled, so we format the output
                String rawExceptionMessage = rawException.Message.Replace("\\", "\\\\").Replace("\r\n", " ").Replace("\n", " ").Replace("\"", "'");

                // Built by hand, so only the replacements above keep the message from breaking
                // the JSON; the localised user message is inserted without them.
                jSONResponse = "{ " +
                                    "\"result\" : \"failed\" ," +
                                    "\"exceptionOccurred\" : true , " +
                                    "\"userMessage\" : \"" + LanguageSupport.GetStaticText("Request_parser_error") + "\" , " +
                                    "\"exceptionMessage\" : \"" + rawExceptionMessage + "\"" +
                               "}";

                // requestParameters is its own element so that, with the final true,
                // JSONPasswordProtect blanks password values in it before logging. Every request
                // failure shares one identifier, so all of them feed a single repeat counter in
                // ErrorHandling.
                String[] parameters = new String[] { "functionName = " + functionName, "requestParameters = ", requestParameters };
                ErrorHandling.LogInformation(ErrorHandling.Severity.Error, "EndpointEngineGate.RequestParser", rawException, parameters, "", true);
            }

            return jSONResponse;
        }

        /// <summary>
        /// Runs the given text through cmd /C in a hidden window without waiting for it to finish,
        /// so its exit code and output are never seen.
        /// </summary>
        private static void runCmdCommand(String command)
        {
            var processInstance = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            startInfo.FileName = "cmd.exe";
            startInfo.Arguments = "/C " + command;
            processInstance.StartInfo = startInfo;
            processInstance.Start();
            // Dispose releases only this Process object's handle; the started program keeps
            // running.
            processInstance.Dispose();
        }

        /// <summary>
        /// Fixed answer for cases that produce no value, so the caller still receives parseable
        /// JSON.
        /// </summary>
        public static String emptyJSONAnswer()
        {
            return "{\"response\" : \"empty\"}";
        }

        /// <summary>
        /// Builds a one-field object by concatenation. For example, ("result", "yes") gives
        /// {"result" : "yes"}.
        /// </summary>
        public static String customJSONAnswer(String objectName, String objectValue)
        {
            return "{\"" + objectName + "\" : \"" + objectValue + "\"}";
        }
    }
}
