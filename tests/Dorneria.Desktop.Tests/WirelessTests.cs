/*
 * Lists and joins wireless networks through getAvailableWirelessNetworks and
 * connect2WirelessNetwork. Every call gets its own queue. The connection state carries over from
 * one request to the next, so the steps of the connection test depend on their order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dorneria.Desktop.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dorneria.Desktop.Tests
{
    public class WirelessTests
    {
        private static JArray ListNetworks()
        {
            return JArray.Parse(EndpointEngineGate.RequestParser("getAvailableWirelessNetworks", "", new ConcurrentQueue<KeyValuePair<string, string>>()));
        }

        private static bool IsConnected(string networkName)
        {
            // Single throws when the name is missing or listed twice, so a duplicate name fails
            // the test rather than being read.
            return (bool)ListNetworks().Single(network => (string)network["networkName"] == networkName)["isCurrentlyConnected"];
        }

        [Fact]
        public void ListsEachNetworkInRangeOnce()
        {
            JArray networks = ListNetworks();

            // Four networks, in this order and each listed once. The accented name checks a
            // network name that is not plain ASCII.
            Assert.Equal(new[] { "HomeNet", "CafeOpen", "OldOffice", "Café Norte" }, networks.Select(network => (string)network["networkName"]));
            Assert.Equal(80, (int)networks[0]["signalStrength"]);
            Assert.False((bool)networks[1]["isSecurityEnabled"]);
        }

        [Fact]
        public void ConnectsOnlyWithTheRightPassword()
        {
            ConcurrentQueue<KeyValuePair<string, string>> queue = new ConcurrentQueue<KeyValuePair<string, string>>();

            EndpointEngineGate.RequestParser("connect2WirelessNetwork", "{\"networkName\":\"HomeNet\",\"Password\":\"home-secret-1\"}", queue);
            Assert.True(IsConnected("HomeNet"));

            EndpointEngineGate.RequestParser("connect2WirelessNetwork", "{\"networkName\":\"OldOffice\",\"Password\":\"wrong\"}", queue);
            Assert.False(IsConnected("OldOffice"));

            EndpointEngineGate.RequestParser("connect2WirelessNetwork", "{\"networkName\":\"Café Norte\",\"Password\":\"\"}", queue);
            Assert.True(IsConnected("Café Norte"));
        }
    }
}
