/*
 * Signs in through doLogin against the portal host of PortalStandInFixture. It checks the answer,
 * the status messages queued, the session that getApplicationStatus reports, and how signout
 * clears that session. xUnit builds a new instance for each test, so the queue field holds only
 * that test's messages. The session is static and shared, so each test that signs in successfully
 * signs out at its end.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dorneria.Desktop.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dorneria.Desktop.Tests
{
    [Collection("Portal stand-in")]
    public class SignInTests
    {
        private readonly ConcurrentQueue<KeyValuePair<string, string>> queue = new ConcurrentQueue<KeyValuePair<string, string>>();

        private JObject Request(string functionName, string requestParameters)
        {
            return JObject.Parse(EndpointEngineGate.RequestParser(functionName, requestParameters, queue));
        }

        [Fact]
        public void SignInWithSeveralCollectionsListsThemAndSignOutClearsTheSession()
        {
            JObject login = Request("doLogin", "{\"userName\":\"alice\",\"password\":\"Alice-Pass1\",\"mfaCode\":\"123456\"}");

            Assert.True((bool)login["success"]);
            Assert.True((bool)login["bIsMultipleCollections"]);
            // The statuses are read from the JSON in each queued message's value, in queue order.
            // They must match exactly, including the repeated first one.
            Assert.Equal(new[] { "Contacting the sign-in service...", "Checking your credentials...", "Contacting the sign-in service...", "Opening your workspace..." },
                queue.Select(message => (string)JObject.Parse(message.Value)["status"]));
            JArray collections = JArray.Parse(EndpointEngineGate.RequestParser("getCachedRemoteResources", "", queue));
            Assert.Equal(new[] { "Finance", "Design" }, collections.Select(collection => (string)collection["Stack"]));
            Assert.Equal("alice", (string)Request("getApplicationStatus", "")["Credentials"]["userName"]);

            // The list holds entries for two users. The session is expected to take alice's entry,
            // keyed by its host name rds-design.local.
            Request("updateRemoteResourcesStack", "[{\"user\":\"bob\",\"remoteResources\":[]},{\"user\":\"alice\",\"remoteResources\":[{\"Key\":\"rds-design.local\",\"Value\":{\"stackName\":\"Design\",\"resources\":[{\"resourceName\":\"Design\"}]}}]}]");
            Assert.Equal("Design", RdpManagement.GetSessionRemoteResources()["rds-design.local"].resources.Single().resourceName);

            Request("signout", "");
            JObject status = Request("getApplicationStatus", "");
            Assert.Equal(JTokenType.Null, status["Credentials"].Type);
            Assert.Equal(JTokenType.Null, status["SamlToken"].Type);
        }

        [Fact]
        public void SignInWithADomainSuffixSelectsThatDomain()
        {
            Assert.True((bool)Request("doLogin", "{\"userName\":\"dave@partners.local\",\"password\":\"Dave-Pass4\",\"mfaCode\":\"123456\"}")["success"]);
            // The part after the @ selects the domain, which is reported under the name PARTNERS.
            Assert.Equal("PARTNERS", (string)Request("getApplicationStatus", "")["DomainInfo"]["domainName"]);
            Request("signout", "");
        }

        [Fact]
        public void FailedSignInsTellWhy()
        {
            JObject wrongPassword = Request("doLogin", "{\"userName\":\"bob\",\"password\":\"Wrong-Pass\",\"mfaCode\":\"654321\"}");
            Assert.False((bool)wrongPassword["success"]);
            Assert.Equal("Sign-in failed. Check your user name and password.", (string)wrongPassword["authenticationMessage"]);

            JObject wrongCode = Request("doLogin", "{\"userName\":\"bob\",\"password\":\"Bob-Pass22\",\"mfaCode\":\"000000\"}");
            Assert.False((bool)wrongCode["success"]);
            // The portal's failure reason mfa_auth_failed comes back as errorMessage, next to the
            // readable text.
            Assert.Equal("mfa_auth_failed", (string)wrongCode["errorMessage"]);
            Assert.Equal("The multi-factor code is not valid.", (string)wrongCode["authenticationMessage"]);

            // A two-character user name and a one-character password also end in the generic
            // credentials message, and they must leave no credentials in the session.
            JObject tooShort = Request("doLogin", "{\"userName\":\"bo\",\"password\":\"b\",\"mfaCode\":\"\"}");
            Assert.False((bool)tooShort["success"]);
            Assert.Equal("Sign-in failed. Check your user name and password.", (string)tooShort["authenticationMessage"]);
            Assert.Equal(JTokenType.Null, Request("getApplicationStatus", "")["Credentials"].Type);
        }
    }
}
