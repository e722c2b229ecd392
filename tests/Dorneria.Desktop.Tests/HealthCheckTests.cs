/*
 * Runs the health-check requests against the portal host that PortalStandInFixture serves on port
 * 5780. Sharing the collection makes xUnit run these tests one at a time with the other classes in
 * it, which matters because they change the static RdpManagement.Session. Each request gets a
 * fresh queue, so any messages queued are dropped.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dorneria.Desktop.Core;
using Dorneria.Desktop.Core.Declarations;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dorneria.Desktop.Tests
{
    [Collection("Portal stand-in")]
    public class HealthCheckTests
    {
        private static JObject Request(string functionName)
        {
            return JObject.Parse(EndpointEngineGate.RequestParser(functionName, "", new ConcurrentQueue<KeyValuePair<string, string>>()));
        }

        [Fact]
        public void BandwidthTestsPassAgainstTheHostAndFailWhenItAnswersAnError()
        {
            Assert.Equal("passed test", (string)Request("testDorneriaDownloadBandwidth")["result"]);
            Assert.Equal("passed test", (string)Request("testDorneriaUploadBandwidth")["result"]);

            // PortalStandIn.Answer gives 404 for paths it does not know, so requests under this
            // base must make both bandwidth tests report failure with a note of 0.
            RdpManagement.Session.DomainInfo = new DomainConfig { bandwidthTestUrl = "http://127.0.0.1:5780/no-such-host/" };
            try
            {
                JObject download = Request("testDorneriaDownloadBandwidth");
                JObject upload = Request("testDorneriaUploadBandwidth");
                Assert.Equal("failed test", (string)download["result"]);
                Assert.Equal("0", (string)download["notes"]);
                Assert.Equal("failed test", (string)upload["result"]);
                Assert.Equal("0", (string)upload["notes"]);

                // A second base, on a port other than the fixture's, checked for the download test
                // only.
                RdpManagement.Session.DomainInfo.bandwidthTestUrl = "http://127.0.0.1:1/";
                Assert.Equal("failed test", (string)Request("testDorneriaDownloadBandwidth")["result"]);
            }
            finally
            {
                // Clears the domain set here, so the tests that follow in the collection do not
                // use it.
                RdpManagement.Session.DomainInfo = null;
            }
        }

        [Fact]
        public void ServiceConnectionPingsTheGateway()
        {
            Assert.Equal("passed test", (string)Request("testDorneriaConnection")["result"]);
        }

        [Fact]
        public void ColdStartReportsAMissingRdpClientAsUnsupported()
        {
            Assert.Equal("RDP client unsupported version in device", (string)Request("coldStartTests")["result"]);
        }
    }
}
