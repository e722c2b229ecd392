/*
 * Data shapes shared by the client's domain configuration, its remote-resource lookup and its
 * network code. DomainConfigSettings wraps the list of DomainConfig profiles that the
 * NetworkSettings setting stores as XML. The LoginCredentials constructor of
 * ConnectionsInformation asks ValneVexGate for the user's resources as JSON. It turns each row
 * into a rawResourcesInfo and groups the rows by StackUrl into UserHardwareStacks that hold
 * UserRemoteResources. SmashRdpManagement fills the same dictionary from an RD Web feed instead.
 */
using Dorneria.Desktop.Core.Resources.LanguagePacks;
using Dorneria.Desktop.Core.Resources;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Web.Script.Serialization;

namespace Dorneria.Desktop.Core.Declarations
{
    [Serializable()]
    public class DomainConfigSettings
    {
        /// <summary>
        /// A public parameterless constructor lets the settings serializer create the object before
        /// it fills Domains from the stored XML; Domains stays null until then.
        /// </summary>
        public DomainConfigSettings()
        {

        }
        public List<DomainConfig> Domains { get; set; }
    }
    [Serializable()]
    public class DomainConfig
    {
        public DomainConfig()
        {

        }
        /// <summary>
        /// Property names match the element names in the stored profile XML, so renaming one stops
        /// that element from binding. accessLevel appears in none of the default profiles and
        /// valneVexAdfsUrl in only one, so both can be null after loading.
        /// </summary>
        public string profileName { get; set; }
        public string accessLevel { get; set; }
        public string domainName { get; set; }
        public string valnevexUrl { get; set; }
        public string adfsAudience { get; set; }
        public string domainAdfsUrl { get; set; }
        public string valneVexAdfsUrl { get; set; }
        public string bandwidthTestUrl { get; set; }
        public string gatewayServer { get; set; }
        public List<string> domainSuffixes { get; set; }
    }

    /// <summary>
    /// One flat row of the getRemoteResources JSON, filled by JavaScriptSerializer from keys
    /// matching these property names; StackUrl is the key that ConnectionsInformation groups rows
    /// by.
    /// </summary>
    public class rawResourcesInfo
    {
        public string ResourceName { get; set; }
        public string RDPFile { get; set; }
        public string StackName { get; set; }
        public string StackUrl { get; set; }
        public string Certificate { get; set; }
    }

    /// <summary>
    /// Holds the resources of a group
    /// </summary>
    public class rawUserResources
    {
        public string GroupName { get; set; }
        public List<rawResourcesInfo> Assets { get; set; }
        public rawUserResources()
        {
            Assets = new List<rawResourcesInfo>();
        }
    }
    public class RawPasswordReset
    {
        public string oldPasswordString { get; set; }
        public string newPasswordString { get; set; }
    }

    public class UserRemoteResources
    {
        public string resourceName { get; set; }
        public string RDPFile { get; set; }
        /// <summary>
        /// SmashRdpManagement sets this to true for every feed resource, while
        /// ConnectionsInformation never sets it, so it stays false on that path.
        /// </summary>
        public bool IsConnected { get; set; }
    }

    public class UserHardwareStacks
    {
        public string stackName { get; set; }
        public string certificate { get; set; }
        public List<UserRemoteResources> resources { get; set; }
    }

    public class ConnectionsInformation
    {
        
            /// <summary>
            /// Leaves userAssignedResources null, so callers such as SmashRdpManagement.load must
            /// assign a dictionary before adding to it.
            /// </summary>
            public ConnectionsInformation()
            {;}

            public ConnectionsInformation(LoginCredentials loginData)
            {
                // Created before the service call so that the error return below still leaves an
                // empty, non-null dictionary.
                userAssignedResources = new Dictionary<string, UserHardwareStacks>();
                // The response is a JSON array of rawResourcesInfo. On failure it contains
                // "exceptionOccurred"; that case is logged and leaves no resources.
                string remoteResourcesJson = ValneVexGate.RequestParser("getRemoteResources", loginData.fullQualifiedUsername);

                if (remoteResourcesJson.Contains("exceptionOccurred"))
                {
                    string[] requestDetails = { "functionName = getRemoteResources", "requestParameters = ", loginData.fullQualifiedUsername };
                    ErrorHandling.LogInformation(ErrorHandling.Severity.Error,
                        "EndpointEngineGate.RequestParser", null, requestDetails, "An error occurred connecting to ValneVex.", true);
                    return;
                }

                var userResourcesResult = new List<rawResourcesInfo>();
                // This block does not need to call async
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                userResourcesResult = serializer.Deserialize<List<rawResourcesInfo>>(remoteResourcesJson);

                foreach (var resource in userResourcesResult)
                {
                    // Rows sharing a StackUrl collapse into one stack. For example, rows A and B
                    // with url u1 and row C with u2 give two entries: u1 holds A and B, with the
                    // stack name and certificate taken from A, and u2 holds C.
                    if (!userAssignedResources.ContainsKey(resource.StackUrl))
                    {
                        userAssignedResources.Add(resource.StackUrl, new UserHardwareStacks()
                        {
                            stackName = resource.StackName,
                            certificate = resource.Certificate,
                            resources = new List<UserRemoteResources>()
                        });
                    }
                        // Runs for every row, including the one that just created its entry, so
                        // each row adds exactly one resource.
                        userAssignedResources[resource.StackUrl].resources.Add(new UserRemoteResources()
                        {
                            resourceName = resource.ResourceName,
                            RDPFile = resource.RDPFile
                        });
                }
            }
        /// <summary>
        /// Keyed by StackUrl when built from JSON, but by the feed's resource title when built by
        /// SmashRdpManagement.
        /// </summary>
        public Dictionary<string, UserHardwareStacks> userAssignedResources { get; set; }
    }
    public class NetworkInterfaceDevice
    {
        public string deviceDescription { get; set; }
        public string deviceStatus { get; set; }
        public UnicastIPAddressInformationCollection deviceUnicastAddresses { get; set; }
        public string dnsSuffix { get; set; }
        public bool isDnsEnabled { get; set; }
        public bool isDynamicDnsEnabled { get; set; }

    }

    public class NetworkEntities
    {
        public class WirelessNetwork
        {
            public string networkName { get; set; }
            public bool isSecurityEnabled { get; set; }
            public bool isCurrentlyConnected { get; set; }
            public bool hasExistingProfile { get; set; }
            public uint signalStrength { get; set; }
        }
        public class NetworkCredentials
        {
            public string networkName { get; set; }
            public string Password { get; set; }
        }
    }

    /// <summary>
    /// fullQualifiedUsername is the value that ConnectionsInformation sends with getRemoteResources
    /// and writes to the error log.
    /// </summary>
    public class LoginCredentials
    {
        public string userName { get; set; }
        public string password { get; set; }
        public string mfaCode { get; set; }
        public string domain { get; set; }
        public string fullQualifiedUsername { get; set; }
    }


    public class RDPCacheParser
    {
        public string user { get; set; }
        public List<RDPResourceCacheParser> remoteResources { get; set; }
    }
}
