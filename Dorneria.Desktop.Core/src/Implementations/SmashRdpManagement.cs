/*
 * Signs a user in to an RD Web Access site by posting its scraped login form, then reads the
 * resource web feed and downloads each listed RDP file into a ConnectionsInformation. loadRdpCache
 * starts load at attempt 0. load builds a new HttpClient, fetches login.aspx, posts its input
 * fields with the user name and password filled in, fetches webfeed.aspx and walks the XML. A feed
 * without a ResourceCollection, or any exception, makes load call itself after a one-second pause
 * until RETRIES is reached, after which it returns null. Every call blocks its thread until the
 * requests finish.
 */
using System;
using System.Threading.Tasks;
using System.Management;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml;
using Dorneria.Desktop.Core.Declarations;
using System.Collections.Generic;
using NativeWifi;
using System.Threading;

namespace Dorneria.Desktop.Core.Implementations
{
    public class SmashRdpManagement
    {
        /// <summary>
        /// Shared by all calls and replaced at the start of each attempt, so every attempt begins
        /// with a fresh handler and cookie store and without the headers the previous attempt
        /// added.
        /// </summary>
        static HttpClient client = new HttpClient();
        /// <summary>
        /// Counts retries after the first attempt: count runs 0, 1, 2, 3, so at most four attempts
        /// are made before null is returned.
        /// </summary>
        readonly static int RETRIES = 3;

        public class RdpCache
        {
            public string username { get; set; }
            public List<UserRemoteResources> resources { get; set; }
        }

        /// <summary>
        /// Returns null once every attempt has failed, so callers must check for it.
        /// </summary>
        public static ConnectionsInformation loadRdpCache(string baseUrl, string userPrincipalName, string password)
        {
            return load(baseUrl, userPrincipalName, password, 0);
        }

        private static ConnectionsInformation load(string baseUrl, string userPrincipalName, string password, int count)
        {
            Console.WriteLine("Starting attemp #" + count);

            client.Dispose();
            // Automatic decompression lets the gzip or deflate responses requested by the
            // Accept-Encoding header below come back as plain text.
            client = new HttpClient(new HttpClientHandler() { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });
            ConnectionsInformation userDynamicResource = new ConnectionsInformation();
            userDynamicResource.userAssignedResources = new Dictionary<string, UserHardwareStacks>();
            string url = "https://" + baseUrl + "/RDWeb/Pages/en-US/login.aspx";
            string rdpPage = "https://" + baseUrl + "/RDWeb/Pages/webfeed.aspx";

            try
            {
                var parsePage = Task.Run(() => client.GetStringAsync(url));
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                Task.WhenAll(new[] { parsePage });
                doc.LoadHtml(parsePage.Result);
                parsePage.Dispose();
                var forms = new List<KeyValuePair<string, string>>();
                HtmlAgilityPack.HtmlNode form = doc.GetElementbyId("FrmLogin");

                // Every input element on the page is copied in document order, hidden fields with
                // their current values. If the page has none, SelectNodes returns null, the loop
                // throws and the attempt counts as failed.
                foreach (HtmlAgilityPack.HtmlNode node in doc.DocumentNode.SelectNodes("//input"))
                {
                    HtmlAgilityPack.HtmlAttribute nameAttr = node.Attributes["name"];
                    HtmlAgilityPack.HtmlAttribute valueAttr = node.Attributes["value"];
                    // A missing name or value becomes an empty string so that the pair is still
                    // posted.
                    string keyString = (nameAttr != null) ? nameAttr.Value : "";
                    string valueString = (valueAttr != null) ? valueAttr.Value : "";
                    
                    if (keyString == "DomainUserName")
                    {
                        valueString = userPrincipalName; // The login username/user principal name UPN
                    }
                    else if (keyString == "UserPass")
                    {
                        valueString = password; // user password
                    }

                    forms.Add(new KeyValuePair<string, string>(keyString, valueString));
                    // Only the key is logged, so the password value never reaches the console.
                    Console.WriteLine("count: " + forms.Count + " key: " + keyString);
                }

                Thread.Sleep(1000);
                var content = new FormUrlEncodedContent(forms);
                
                // Default headers apply to every later request on this client: the login post, the
                // feed and each RDP file download.
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.3; Trident/7.0; rv:11.0) like Gecko");
                client.DefaultRequestHeaders.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
                client.DefaultRequestHeaders.Add("Host", baseUrl);
                client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
                client.DefaultRequestHeaders.Add("Accept-Language", "en-US,en;q=0.8,es;q=0.6");
                client.DefaultRequestHeaders.Add("Cache-Control", "no-cache");
                client.DefaultRequestHeaders.Add("Connection", "keep-alive");
                client.DefaultRequestHeaders.Add("Cookie", "TSWAFeatureCheckCookie=true");
                client.DefaultRequestHeaders.Add("Referer", "https://" + baseUrl + "/RDWeb/Pages/en-US/login.aspx?ReturnUrl=/RDWeb/Pages/en-US/default.aspx");
                client.DefaultRequestHeaders.Add("Origin", "https://" + baseUrl);
                client.DefaultRequestHeaders.Add("Pragma", "no-cache");
                // The feed is requested once the login post has finished and set the session
                // cookie.
                var login = Task.Run(() => client.PostAsync(url, content).Result.Content.ReadAsStringAsync());
                login.Wait();

                var resources = Task.Run(() => client.GetStringAsync(rdpPage));
                Task.WhenAll(new[] { login, resources });

                string rdpHtml = resources.Result;
                login.Dispose();
                resources.Dispose();
                Thread.Sleep(1000);

                XmlDocument xml = new XmlDocument();
                // A response that is not well-formed XML makes LoadXml throw, which is handled as
                // a failed attempt.
                xml.LoadXml(rdpHtml);
                XmlNodeList resourceCollections = xml.GetElementsByTagName("ResourceCollection");

                if (resourceCollections.Count > 0)
                {
                    // The walk expects ResourceCollection, then its first child, then that child's
                    // first child, whose children are the resources. A missing level ends the walk
                    // with no resources added.
                    XmlNode publisherNode = resourceCollections.Item(0).FirstChild;
                    XmlNodeList rdpOrigins = publisherNode?.FirstChild?.ChildNodes;

                    if (publisherNode != null && rdpOrigins != null && rdpOrigins.Count > 0)
                    {
                        foreach (XmlNode resourceNode in rdpOrigins)
                        {
                            XmlNode serverInformation = resourceNode.LastChild;

                            if (serverInformation.ChildNodes.Count > 0)
                            {
                                XmlNode connectionDataNode = serverInformation.ChildNodes.Item(0).FirstChild;
                                string rdpFileUrl = "https://" + baseUrl + connectionDataNode.Attributes["URL"].Value;
                                var getRdpFile = Task.Run(() => client.GetStringAsync(rdpFileUrl));
                                Task.WhenAll(new[] { getRdpFile });

                                string rdpFile = getRdpFile.Result;
                                // The Title attribute serves as stack name, resource name and
                                // dictionary key. A repeated title makes Add throw, which is
                                // handled as a failed attempt.
                                string stackName = resourceNode.Attributes["Title"].Value;
                                getRdpFile.Dispose();

                                UserHardwareStacks userStack = new UserHardwareStacks();
                                userStack.stackName = stackName;
                                // The feed path leaves certificate empty, unlike the JSON path in
                                // ConnectionsInformation.
                                userStack.certificate = "";
                                userStack.resources = new List<UserRemoteResources>();

                                var remoteResource = new UserRemoteResources();
                                remoteResource.resourceName = stackName;
                                remoteResource.RDPFile = rdpFile;
                                remoteResource.IsConnected = true;

                                userStack.resources.Add(remoteResource);

                                userDynamicResource.userAssignedResources.Add(stackName, userStack);
                            }
                        }
                    }
                }
                else
                {
                    if (count < RETRIES)
                    {
                        count++;
                        Thread.Sleep(1000);
                        return load(baseUrl, userPrincipalName, password, count);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("e: " + ex.Message);
                if (count < RETRIES)
                {
                    count++;
                    Thread.Sleep(1000);
                    return load(baseUrl, userPrincipalName, password, count);
                }
                else
                {
                    return null;
                }
            }


            // A feed that has a ResourceCollection but no usable resources returns an empty
            // dictionary here rather than retrying.
            return userDynamicResource;
        }
    }
}
