/*
 * Runs a set of connectivity checks: a LAN address check, pings to a public host and to the
 * gateway, an averaged latency ping, timed HTTP download and upload requests, a TCP port probe and
 * a COM check for the RDP client. Most checks fill a ConnectivityTest whose result is "passed
 * test", "warning test" or "failed test", with notes holding a figure, "-", "0" or "none". The
 * gateway and bandwidth hosts are read from RdpManagement.Session.DomainInfo on every call and
 * fall back to Settings defaults, so a change in the session affects the next test. Most expected
 * failures are caught, logged through ErrorHandling.LogInformation and turned into a failed result
 * rather than thrown.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Dorneria.Desktop.Core.Declarations;
using Dorneria.Desktop.Core.Properties;
using MsRdpWebAccessLib;

namespace Dorneria.Desktop.Core
{
    public static class HealthChecks
    {
        /// <summary>
        /// The session value is used only when DomainInfo exists and the URL has non-whitespace
        /// text; a blank or whitespace-only value falls back to the configured default.
        /// </summary>
        private static string GetBandwidthTestUrl()
        {
            if (RdpManagement.Session.DomainInfo != null &&
                !string.IsNullOrWhiteSpace(RdpManagement.Session.DomainInfo.bandwidthTestUrl))
            {
                return RdpManagement.Session.DomainInfo.bandwidthTestUrl;
            }

            return Settings.Default.DefaultBandwidthTestUrl;
        }

        /// <summary>
        /// Follows the same rule as GetBandwidthTestUrl: an empty, blank or missing session value
        /// falls back to the configured default gateway.
        /// </summary>
        private static string GetGatewayServerUrl()
        {
            if (RdpManagement.Session.DomainInfo != null &&
                !string.IsNullOrWhiteSpace(RdpManagement.Session.DomainInfo.gatewayServer))
            {
                return RdpManagement.Session.DomainInfo.gatewayServer;
            }

            return Settings.Default.DefaultGatewayServer;
        }

        // Testing LAN
        public static ConnectivityTest TestLANConnection()
        {
            ConnectivityTest result = new ConnectivityTest();

            // This is the only failure that carries an explanatory note; the other failures in
            // this method leave notes as "none".
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                result.result = "failed test";
                result.notes = "The device is not connected to any network";
                return result;
            }
            else
            {
                foreach (NetworkInterfaceDevice interfaceDevice in NetworkManagement.GetInterfacesInformation())
                {
                    foreach (UnicastIPAddressInformation localIp in interfaceDevice.deviceUnicastAddresses)
                    {
                        if (localIp.IsDnsEligible)
                        {
                            // Taking the last four characters throws when the address text is
                            // shorter than four characters.
                            if (localIp.Address.ToString().Substring(localIp.Address.ToString().Length - 4) == ".255")
                            {
                                result.result = "warning test";
                                result.notes = "The IP address ending in 255 increases network traffic. Please consider change this ip address.";
                            }
                            else
                            {
                                result.result = "passed test";
                                result.notes = "none";
                            }
                            // Only the first DNS-eligible address found decides the result; later
                            // interfaces are not checked.
                            return result;
                        }
                    }
                }
            }

            // Reached when the network is up but no DNS-eligible unicast address exists.
            result.result = "failed test";
            // The notes read "none" here as they do on a pass, so only the result field tells the
            // two cases apart.
            result.notes = "none";
            return result;
        }

        public static ConnectivityTest TestInternetConnection()
        {
            ConnectivityTest result = new ConnectivityTest();

            // PingHost returns false instead of throwing when the ping fails, so both branches can
            // leave notes as "none".
            if (PingHost("www.google.com"))
            {
                result.result = "passed test";
                result.notes = "none";
            }
            else
            {
                result.result = "failed test";
                result.notes = "none";
            }

            return result;
        }

        public static ConnectivityTest TestDorneriaConnection()
        {
            ConnectivityTest result = new ConnectivityTest();

            // PingHost replaces any name containing "dorneria" with its fixed host, so the
            // configured gateway is pinged only when its name lacks that text.
            if (PingHost(GetGatewayServerUrl()))
            {
                result.result = "passed test";
                result.notes = "none";
            }
            else
            {
                result.result = "failed test";
                result.notes = "none";
            }

            return result;
        }

        public static ConnectivityTest TestDorneriaLatency()
        {
            ConnectivityTest result = new ConnectivityTest();

            Ping tester = new Ping();
            long totalRoundtripTime = 0;

            try
            {
                // The four pings run one after another, and the first reply that is not Success
                // returns at once with "-" and skips the averaging; the finally block still
                // disposes the Ping.
                for (int i = 0; i < 4; i++)
                {
                    PingReply reply = tester.Send("healthcheck.example");
                    if (reply.Status != IPStatus.Success)
                    {
                        result.result = "failed test";
                        result.notes = "-";
                        return result;
                    }
                    totalRoundtripTime += reply.RoundtripTime;
                }
                // Average of four pings using integer division; below 125 ms passes, 125 to 899 ms
                // warns, 900 ms or more fails.
                totalRoundtripTime = totalRoundtripTime / 4;

                // For example, replies of 100, 110, 120 and 150 ms sum to 480 and average 120,
                // which passes, while four replies of 130 ms average 130 and warn.
                if (totalRoundtripTime < 125)
                {
                    result.result = "passed test";
                    result.notes = totalRoundtripTime.ToString();
                }
                else
                {
                    // The lower bound always holds at this point, because averages below 125 took
                    // the branch above.
                    if (totalRoundtripTime >= 125 && totalRoundtripTime < 900)
                    {
                        result.result = "warning test";
                        result.notes = totalRoundtripTime.ToString();
                    }
                    else
                    {
                        result.result = "failed test";
                        result.notes = totalRoundtripTime.ToString();
                    }
                }
            }
            catch (PingException unableToConnect)
            {
                // Only PingException is caught here; any other exception from Send leaves the
                // method after the finally block disposes the Ping.
                ErrorHandling.LogInformation(ErrorHandling.Severity.Warning, "HealthChecks.TestDorneriaLatency", unableToConnect);
                result.result = "failed test";
                result.notes = "-";
            }
            finally
            {
                tester.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Returns true only for a Success reply. Timeouts and unreachable replies return false
        /// without logging, and only a PingException is logged.
        /// </summary>
        public static bool PingHost(String nameOrAddress)
        {
            bool isReachable = false;

            String ip2BeTested = "healthcheck.example";
            // Any host name containing "dorneria" is pinged as the fixed health-check host
            // instead.
            if (nameOrAddress.IndexOf("dorneria") == -1)
            {
                ip2BeTested = nameOrAddress;
            }

            Ping pingSender = new Ping();

            try
            {
                PingReply response = pingSender.Send(ip2BeTested);
                isReachable = response.Status == IPStatus.Success;
            }
            catch(PingException unableToConnect)
            {
                // The logged parameter is the host actually pinged, which can differ from the name
                // passed in.
                String[] parameter = { "nameOrAddress = " + ip2BeTested };
                ErrorHandling.LogInformation(ErrorHandling.Severity.Warning, "HealthChecks.PingHost", unableToConnect, parameter);
            }
            finally
            {
                pingSender.Dispose();
            }

            return isReachable;
        }

        public static async Task<ConnectivityTest> TestDorneriaDownloadBandwidth()
        {
            // This sets the protocol for the whole process, not just this request, so later
            // connections that use ServicePointManager also see it.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;
            var testResult = new ConnectivityTest();
            try
            {
                // The start time is taken before the client is created, so client setup counts
                // toward the measured time.
                DateTime requestStart = DateTime.Now;
                using (var httpClient = new HttpClient())
                {
                    try
                    {
                        Task<HttpResponseMessage> responseMessage = httpClient.GetAsync(GetBandwidthTestUrl().TrimEnd('/') + "/testdown.php?ReturnUrl=%2F", HttpCompletionOption.ResponseContentRead);
                        await responseMessage;

                        // The task has already completed after the await, so Result here returns
                        // without blocking.
                        if (responseMessage.Result.IsSuccessStatusCode)
                        {
                            byte[] responseContent = responseMessage.Result.Content.ReadAsByteArrayAsync().Result;
                            DateTime requestEnd = DateTime.Now;
                            TimeSpan totalRequestTime = requestEnd.Subtract(requestStart);
                            // Hours are ignored, and downloadTime is 0 when the request took under
                            // 1 ms, which divides to Infinity rather than throwing.
                            Int32 downloadTime = 1000 * ((totalRequestTime.Minutes * 60) + totalRequestTime.Seconds) + totalRequestTime.Milliseconds;

                            // The test payload is counted as 8000 kilobits, so speed is that over
                            // milliseconds, for example 4000 ms gives 2.0; above 1.0 passes.
                            double downloadSpeed = 8000.0 / downloadTime;
                            // Rounding happens before the comparison, so 8000 over 7990 ms gives
                            // 1.0012, which rounds to 1.0 and therefore only warns.
                            downloadSpeed = Math.Round(downloadSpeed, 2);
                            if (downloadSpeed > 1.0)
                            {
                                testResult.result = "passed test";
                                testResult.notes = downloadSpeed.ToString();
                            }
                            else
                            {
                                testResult.result = "warning test";
                                testResult.notes = downloadSpeed.ToString();
                            }
                        }
                        else
                        {
                            // A non-success status code is not logged, unlike the exception paths
                            // below.
                            testResult.result = "failed test";
                            testResult.notes = "0";
                        }
                    }
                    catch (HttpRequestException requestError)
                    {
                        // Both catch blocks log under the same identifier, so repeated failures
                        // share one occurrence count in ErrorHandling. Once that count reaches 5,
                        // the logging call sleeps before this method can return.
                        ErrorHandling.LogInformation(ErrorHandling.Severity.Warning, "HealthChecks.TestDorneriaDownloadBandwidth", requestError);
                        testResult.result = "failed test";
                        testResult.notes = "0";
                    }
                }
            }
            catch (Exception rootException)
            {
                ErrorHandling.LogInformation(ErrorHandling.Severity.Warning, "HealthChecks.TestDorneriaDownloadBandwidth", rootException);
                testResult.result = "failed test";
                testResult.notes = "0";
            }

            return testResult;
        }

        public static async Task<ConnectivityTest> TestDorneriaUploadBandwidth()
        {
            // The upload test also resets the process-wide protocol setting, in the same way as
            // the download test.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;
            var testResult = new ConnectivityTest();
            try
            {
                DateTime requestStart = DateTime.Now;
                using (var httpClient = new HttpClient())
                {
                    var form = new MultipartFormDataContent();
                    MemoryStream ms = new MemoryStream();
                    // The timed period also covers JPEG encoding of the benchmark image, because
                    // the start time is taken before this step.
                    Properties.Resources.BandwidthBenchmark.Save(ms, ImageFormat.Jpeg);
                    ByteArrayContent imageContent =
                        new ByteArrayContent(ms.ToArray(), 0, ms.ToArray().Length);
                    imageContent.Headers.ContentType =
                        new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpg");

                    // The image is sent as the multipart field "image" with the file name
                    // "bandwidthBenchmark.jpg" and content type "image/jpg".
                    form.Add(imageContent, "image", "bandwidthBenchmark.jpg");

                    Task<HttpResponseMessage> responseMessage = httpClient.PostAsync(GetBandwidthTestUrl().TrimEnd('/') + "/UploadBandwidthTest.php", form);
                    await responseMessage;

                    if (responseMessage.Result.IsSuccessStatusCode)
                    {
                        byte[] responseContent = responseMessage.Result.Content.ReadAsByteArrayAsync().Result;
                        DateTime requestEnd = DateTime.Now;
                        TimeSpan totalRequestTime = requestEnd.Subtract(requestStart);
                        // As in the download test, hours are dropped from the elapsed time, and a
                        // time under 1 ms gives 0, so the division below yields Infinity.
                        Int32 uploadTime = 1000 * ((totalRequestTime.Minutes * 60) + totalRequestTime.Seconds) + totalRequestTime.Milliseconds;
                        // The same 8000 payload constant as the download test is used, with a pass
                        // threshold of 0.30.
                        double uploadSpeed = 8000.0 / uploadTime;
                        uploadSpeed = Math.Round(uploadSpeed, 2);
                        // For example, 20000 ms gives 0.4, which passes, while 30000 ms gives
                        // 0.2666, which rounds to 0.27 and warns.
                        if (uploadSpeed > 0.30)
                        {
                            testResult.result = "passed test";
                            testResult.notes = uploadSpeed.ToString();
                        }
                        else
                        {
                            testResult.result = "warning test";
                            testResult.notes = uploadSpeed.ToString();
                        }
                    }
                    else
                    {
                        testResult.result = "failed test";
                        testResult.notes = "0";
                    }
                }
            }
            catch (Exception rootException)
            {
                // This test has a single catch for every exception, so HTTP errors and image
                // encoding errors all end up as the same failed result with notes "0".
                ErrorHandling.LogInformation(ErrorHandling.Severity.Warning, "HealthChecks.TestDorneriaUploadBandwidth", rootException);
                testResult.result = "failed test";
                testResult.notes = "0";
            }

            return testResult;
        }

        /// <summary>
        /// The TcpClient constructor resolves the host and connects synchronously, so this call
        /// blocks until the connection succeeds or fails. DNS failures and refused connections both
        /// return false and are logged with the host and port.
        /// </summary>
        public static bool IsPortOpen(String hostURI, int portNumber)
        {
            try
            {
                // A successful TCP connect is taken to mean the port is open; the client is then
                // closed.
                TcpClient tcpClient = new TcpClient(hostURI, portNumber);
                tcpClient.Close();
                return true;
            }
            catch (Exception exception)
            {
                String[] parameters = {
                    "hostURI = " + hostURI,
                    "portNumber = " + portNumber
                };
                ErrorHandling.LogInformation(ErrorHandling.Severity.Warning, "HealthChecks.IsPortOpen", exception, parameters);
                return false;
            }
        }

        /// <summary>
        /// Returns the plain text "success" or a failure message, which RequestParser wraps as the
        /// value of a "result" JSON field.
        /// </summary>
        public static String ColdStartTests()
        {
            String result = "success";
            if (!IsValidRdpApi())
            {
                result = "RDP client unsupported version in device";
            }

            return result;
        }

        private static bool IsValidRdpApi()
        {
            // Creates the RDP client shell COM object by its CLSID; a missing registration counts
            // as an unsupported client.
            MsRdpClientShell client;
            try
            {
                client = (MsRdpClientShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("6A5B0C7C-5CCB-4F10-A043-B8DE007E1952")));
            }
            catch (Exception)
            {
                return false;
            }

            // A client without the MsRdpWorkspace3 interface counts as unsupported. The log entry
            // is filed under the identifier "RdpManagement.ConnectRdp", so it shares that
            // identifier's throttling count in ErrorHandling.
            if (client.MsRdpWorkspace3 == null) {
                ErrorHandling.LogInformation(ErrorHandling.Severity.Error, "RdpManagement.ConnectRdp", null, null, "Rdp workspace3 not found in device");
                return false;
            }
                
            return true;
        }
    }
}
