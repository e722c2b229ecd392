/*
 * Drives a remote-desktop sign-in against a portal API and hands the result to the local Remote
 * Desktop workspace client. DoLogin encrypts the password with a key fetched from the portal,
 * posts the credentials, parses the returned RDP file text or a list of named collections, picks a
 * domain profile through SelectSessionNetwork, and fills the static Session. With one or no
 * collection it connects at once through ConnectRdp; with several, the caller reads
 * GetCollectionsAvailable and calls the two-argument ConnectRdp with a chosen name. All state is
 * static, so SignOut, reconnectRdp and DisconnectRdp act on whatever the most recent login stored.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.IO;
using System.Dynamic;
using Microsoft.CSharp.RuntimeBinder;
using System.Web;
using System.Net;

namespace Dorneria.Desktop.Core
{
    using Dorneria.Desktop.Core.Declarations;
    using RestSharp;
    using System.Collections.Concurrent;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading.Tasks;

    public class RdpManagement
    {
        /// <summary>
        /// Placeholder value only; the static constructor replaces it with the configured default
        /// domain before any member runs.
        /// </summary>
        protected static readonly string _DefaultDomainName = "LOCALSTACK";
        /// <summary>
        /// Domain profiles searched by SelectSessionNetwork; assigned from settings in the static
        /// constructor.
        /// </summary>
        protected static readonly DomainConfigSettings _Networks = null;
        private static string szMyUserName;
        private static string szMyPassword;
        /// <summary>
        /// Decoded RDP file text of the current connection; reconnectRdp and DisconnectRdp both
        /// read it, and SignOut does not reset it.
        /// </summary>
        private static string szMyRDString;
        /// <summary>
        /// True only while the login returned two or more collections and no single one was picked
        /// automatically; it switches the meaning of the first argument of ConnectRdp(string,
        /// string) to a collection name.
        /// </summary>
        private static bool bHasCollections = false;
        /// <summary>
        /// Maps collection name to its still Base64-encoded RDP file text, filled by DoLogin.
        /// </summary>
        private static Dictionary<string, string> diRDPCollections = new Dictionary<string, string>();

        /// <summary>
        /// Replaced by ClearSession rather than reset in place, so a reference taken before
        /// sign-out keeps pointing at the old session.
        /// </summary>
        public static UserSession Session { get; private set; } = new UserSession();
        public static string _publicKey = "";
        public static UnicodeEncoding _encoder = new UnicodeEncoding();

        static RdpManagement()
        {
            _DefaultDomainName = Properties.Settings.Default.DefaultDomainName;
            _Networks = Properties.Settings.Default.NetworkSettings;
        }

        public static void LoadPublicKey()
        {
            var _request = (HttpWebRequest)WebRequest.Create(Properties.Settings.Default.PortalApiUrl + "/publickey");
            try
            {
                using (var _httpResponse = (HttpWebResponse)_request.GetResponse())
                {
                    using (var responseStream = _httpResponse.GetResponseStream())
                    {
                        using (var sr = new StreamReader(responseStream))
                        {
                            dynamic resp = JObject.Parse(sr.ReadToEnd());
                            // Braces are stripped from the key text before it is handed to
                            // RSA.FromXmlString in Encrypt.
                            _publicKey = resp.key.ToString().Replace("}", "").Replace("{", "");
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                throw new WebException("The public key could not be loaded: " + ex.Message, ex);
            }

        }
        /// <summary>
        /// Fetches the public key again on every call, so each encryption needs the portal to be
        /// reachable. The text is encoded as UTF-16 and encrypted with PKCS#1 v1.5 padding (OAEP
        /// off), and the ciphertext bytes are written as decimal numbers joined by commas, e.g.
        /// bytes 12 and 200 give "12,200". UTF-16 doubles the byte count, so long passwords reach
        /// the RSA size limit sooner.
        /// </summary>
        public static string Encrypt(string data)
        {
            LoadPublicKey();
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(_publicKey);
            var bytesWritten = 0;
            var sb = new StringBuilder();
            var plainBytes = _encoder.GetBytes(data);
            var encryptedBytes = rsa.Encrypt(plainBytes, false);
            var totalBytes = encryptedBytes.Count();
            foreach (var b in encryptedBytes)
            {
                bytesWritten++;
                sb.Append(b);
                if (bytesWritten < totalBytes)
                {
                    sb.Append(',');
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Downloads the logo into a shared application-data folder, creating it first. A failed
        /// download is only written to the console; the copy step below still runs.
        /// </summary>
        public static async Task DownloadLogo(string szImageURL)
        {
            var szLocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\OmnixIT INC\QualaRen\Logos\";
            System.IO.Directory.CreateDirectory(szLocalAppData);

            using (HttpClient client = new HttpClient())
            {
                try
                {
                    byte[] imageBytes = await client.GetByteArrayAsync(szImageURL);
                    System.IO.File.WriteAllBytes(szLocalAppData + @"\full-logo.svg", imageBytes);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("An error occurred: " + ex.Message);
                }
            }
            // IndexOf(...) >= 1 is true only when the marker occurs after the first character,
            // which always holds for a full URL. File.Copy overwrites the target and throws if the
            // chosen source file is not already in the folder.
            if (szImageURL.IndexOf("BOYDSelviFenLogo") >= 1)
            {
                System.IO.File.Copy(szLocalAppData + "BlPoweredBy.svg", szLocalAppData + "PoweredBy2.svg", true);
            }
            else
            {
                System.IO.File.Copy(szLocalAppData + "PoweredBySPC.svg", szLocalAppData + "PoweredBy2.svg", true);
            }
        }
        /// <summary>
        /// UTF-8 round trip; Base64Decode throws FormatException on text that is not valid Base64.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Writes the decoded RDP text to disk. FileShare.None locks the file while writing; the
        /// StreamWriter owns the stream and closes it on dispose.
        /// </summary>
        public static void CreateSignedRDPFile(string szFileName, string szRDPBase64String)
        {
            FileStream fs = new FileStream(szFileName, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, FileShare.None);

            using (StreamWriter sw = new StreamWriter(fs))
            {
                // OpenOrCreate keeps existing content, so the length is cut to zero first;
                // otherwise a shorter new file would leave tail bytes of the old one.
                fs.SetLength(0);
                sw.Write(Base64Decode(szRDPBase64String));
            }
        }
        /// <summary>
        /// Returns the first IPv4 address in DNS order and ignores IPv6; throws when the host has
        /// no IPv4 address.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No IP Address");
        }
        /// <summary>
        /// Protects the password with DPAPI for the current Windows user, so only that user on this
        /// machine can unprotect it, and returns it as lowercase hex. On a CryptographicException,
        /// the exception message is returned in its place.
        /// </summary>
        public static string GetEncRDPPass(string szClearPass)
        {
            byte[] unicodePassword = Encoding.Unicode.GetBytes(szClearPass);
            try
            {
                byte[] protectedPassword = ProtectedData.Protect(unicodePassword, null, DataProtectionScope.CurrentUser);
                return ConvBytesToString(protectedPassword);
            }
            catch (CryptographicException ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// Two lowercase hex digits per byte, e.g. { 0x0A, 0xFF } gives "0aff"; an empty array
        /// gives "".
        /// </summary>
        public static string ConvBytesToString(Byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; ++i)
            {
                sb.Append(bytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
        /// <summary>
        /// UseShellExecute makes Windows open the address with the default browser.
        /// </summary>
        public static void DoMfaEnrollment()
        {
            String urlAddress = "https://mfa.portal.example/mfa/";
            ProcessStartInfo sInfo = new ProcessStartInfo(urlAddress);
            sInfo.UseShellExecute = true;
            Process.Start(sInfo);
        }
        /// <summary>
        /// Login result flags: success, cacheResult, bIsMultipleCollections, with messages for
        /// failures. Status texts are pushed onto transientAsyncCalls for the UI as the login goes
        /// on. json must deserialize to LoginCredentials; the same object later becomes
        /// Session.Credentials.
        /// </summary>
        public static async Task<LoginResult> DoLogin(string json, ConcurrentQueue<KeyValuePair<string, string>> transientAsyncCalls, bool externalDomainForce = false, string externalDomainForcedTarget = "DEVSTACK")
        {
            var ipAddress = GetLocalIPAddress();
            var OSVersion = Environment.OSVersion.ToString();
            var ComputerName = Environment.MachineName;
            // Collection state is cleared and the session replaced before anything else, so a
            // failed login leaves no data from a previous one.
            bHasCollections = false;
            diRDPCollections.Clear();
            string szRDPCollectionOption = "";
            string szImageURL = "https://content.portal.example/content/images/BOYDSelviFenLogo.svg";
            ClearSession();
            var user = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<LoginCredentials>(json);
            // The password goes into the request in three forms: RSA-encrypted, plain, and
            // DPAPI-protected hex. Encrypt runs before the length check below, so the public key
            // is fetched even for inputs that are rejected.
            var loginRequest = new Declarations.ApiObjects.LoginRequest
            {
                username = user.userName,
                password = Encrypt(user.password),
                Login = user.userName,
                PasswordClear = user.password,
                RdpPassword = GetEncRDPPass(user.password),
                IPAddress = ipAddress,
                ComputerName = ComputerName,
                OSVersion = OSVersion,
                MfaCode = user.mfaCode
            };
            transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("authenticationUpdate", "{\"status\" : \"" + LanguageSupport.GetStaticText("Login_stage2") + "\"}"));
            var client = new RestClient(Properties.Settings.Default.PortalApiUrl);
            LoginResult logResult = new LoginResult();
            logResult.cacheResult = false;
            // Inputs shorter than three characters are refused locally, with no request sent.
            if (user.userName.Length < 3 || user.password.Length < 3)
            {
                logResult.success = false;
                logResult.authenticationMessage = LanguageSupport.GetStaticText("Authentication_failed");
                return logResult;
            }

            var restRequest = new RestRequest("/authenticate2", Method.POST);
            restRequest.AddJsonBody(loginRequest);
            restRequest.JsonSerializer = new Declarations.ApiObjects.RestSharpJsonNetSerializer();
            var result = client.Execute<Declarations.ApiObjects.LoginResponse>(restRequest);

            // The response body is read twice: here for an optional logo URL, and as typed Data
            // for status and tokens.
            BYODClientLoginReturn bcLogon = Newtonsoft.Json.JsonConvert.DeserializeObject<BYODClientLoginReturn>(result.Content);
            if (bcLogon.szImageURL != null)
            {
                szImageURL = bcLogon.szImageURL;
            }
            // Collections are pulled out of the raw JSON by text edits, not by a parser. Example:
            // collections":[{"collectionName":"A","rdpString":"QUJD"},{"collectionName":"B","rdpString":"REVG"}]
            // becomes A,QUJD,B,REVG, read as alternating name and value, giving A→QUJD and B→REVG.
            // Every field after the collections array is part of the same split.
            if (result.Content.IndexOf("collections") >= 0)
            {
                diRDPCollections.Clear();
                bHasCollections = true;
                var key = true;
                var szKey = "";
                foreach (var part in result.Content.Substring(result.Content.IndexOf("collections")).Replace("collections\":[{", "").Replace("collectionName\":\"", "").Replace("\"", "").Replace("rdpString:", "").Replace("}", "").Replace("]", "").Replace("[", "").Replace("{", "").Split(','))
                {
                    if (key)
                    {
                        szKey = part;
                        key = false;
                    }
                    else
                    {
                        // If a name is already present, its value is skipped and key stays false,
                        // so each later part is also compared against that same name.
                        if (!diRDPCollections.ContainsKey(szKey))
                        {
                            diRDPCollections.Add(szKey, part.Replace(" ", ""));
                            key = true;
                        }
                    }
                }
                if (diRDPCollections.Count() == 0)
                    bHasCollections = false;
            }
            // With exactly one collection its RDP text is chosen automatically; with two or more
            // the choice is left to the caller.
            if (bHasCollections)
                if (diRDPCollections.Count() == 1)
                {
                    szRDPCollectionOption = diRDPCollections.ElementAt(0).Value;
                }

            // A "Failed" status returns before any session state is set. A pending MFA
            // registration also opens the enrollment page in the browser.
            if (result.Data.LoginStatus == "Failed")
            {
                logResult.success = false;
                if (result.Data.Reason == "mfa_auth_failed")
                {
                    logResult.errorMessage = "mfa_auth_failed";
                    logResult.authenticationMessage = LanguageSupport.GetStaticText("MFA_failed");
                }
                else if (result.Data.Reason == "mfa_registration_pending")
                {
                    logResult.errorMessage = "mfa_registration_pending";
                    logResult.authenticationMessage = LanguageSupport.GetStaticText("MFA_enrolled");
                    DoMfaEnrollment();
                }
                else
                {
                    logResult.authenticationMessage = LanguageSupport.GetStaticText("Authentication_failed");
                }
                return logResult;
            }
            // Fire-and-forget: the login does not wait for the logo, and an exception thrown by
            // its copy step is not seen here.
            _ = DownloadLogo(szImageURL);
            szMyUserName = user.userName;
            szMyPassword = user.password;
            if (szRDPCollectionOption == "")
            {
                szMyRDString = Base64Decode(result.Data.rdpString);
            }
            else
            {
                // An auto-picked single collection is treated as a plain connection, so
                // GetCollectionsAvailable then returns "{}" and ConnectRdp connects directly.
                bHasCollections = false;
                szMyRDString = Base64Decode(szRDPCollectionOption);
            }
            // Must run before the Session.Credentials lines below, because it assigns
            // Session.Credentials to this user object; it throws when no domain profile fits.
            SelectSessionNetwork(user, externalDomainForce, externalDomainForcedTarget);
            Session.Credentials.fullQualifiedUsername = user.userName;
            Session.Credentials.password =  user.password;
            Session.szRDPFileString = szMyRDString;
            transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("authenticationUpdate", "{\"status\" : \"" + LanguageSupport.GetStaticText("Login_stage1") + "\"}"));
            try
            {
                transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("authenticationUpdate", "{\"status\" : \"" + LanguageSupport.GetStaticText("Login_stage2") + "\"}"));
                // A "Failed" status was handled above, so here the HTTP status alone decides
                // between Authenticated and NotAuthorized.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    Session.SamlToken = result.Data.IdToken;
                    Session.AuthenticationStatus = AuthenticationStatus.Authenticated;

                }
                else
                {
                    Session.SamlToken = null;
                    Session.AuthenticationStatus = AuthenticationStatus.NotAuthorized;
                }

                if (Session.AuthenticationStatus != AuthenticationStatus.Authenticated)
                {
                    logResult.success = false;
                    logResult.authenticationMessage = LanguageSupport.GetStaticText("Authentication_failed");
                    return logResult;
                }
                transientAsyncCalls.Enqueue(new KeyValuePair<string, string>("authenticationUpdate", "{\"status\" : \"" + LanguageSupport.GetStaticText("Login_stage3") + "\"}"));
                logResult.cacheResult = false;
                // With several collections no connection is made; bIsMultipleCollections tells the
                // UI to offer GetCollectionsAvailable.
                if (bHasCollections == false)
                {
                    ConnectRdp(Session.szRDPFileString);
                    logResult.bIsMultipleCollections = false;
                }
                else
                {
                    logResult.bIsMultipleCollections = true;
                }
                logResult.success = true;
            }
            catch (Exception ex)
            {
                var info = new[] { $"user = {user.userName}" };
                ErrorHandling.LogInformation(ErrorHandling.Severity.Critical, "RdpManagement.DoLogin", ex, info, "", true);
                logResult.success = false;
                logResult.authenticationMessage = LanguageSupport.GetStaticText("Authentication_failed");
                logResult.errorMessage = ex.Message;

            }
            return logResult;
        }

        internal static void SelectSessionNetwork(LoginCredentials login,bool externalDomainForce, string externalDomainForcedTarget)
        {
            DomainConfig targetDomain = null;

            // IndexOf > 0 requires the separator after the first character, so "\\alice" or
            // "@corp" fall through to the default-domain branch.
            if (login.userName.IndexOf(@"\") > 0)
            {
                var userParts = login.userName.Split('\\');
                login.domain = userParts[0];
                targetDomain = _Networks.Domains
                    .Where(n => n.accessLevel == "Public" &&  string.Compare(login.domain, n.domainName, true) == 0) 
                    .FirstOrDefault();
            }
            else if (login.userName.IndexOf(@"@") > 0)
            {
                var userParts = login.userName.Split('@');
                var suffix = userParts[1];
                targetDomain = _Networks.Domains
                    .Where(n => n.accessLevel == "Public" && n.domainSuffixes.Where(d => string.Compare(d, suffix, true) == 0).Count() > 0)
                    .FirstOrDefault();
            }
            else
            {
                targetDomain = _Networks.Domains
                    .Where(n => n.accessLevel == "Public" &&  string.Compare(_DefaultDomainName, n.domainName, true) == 0)
                    .FirstOrDefault();
            }
            targetDomain = targetDomain ?? _Networks.Domains
                .Where(n => n.accessLevel == "Public" && string.Compare(_DefaultDomainName, n.domainName, true) == 0)
                .FirstOrDefault();

            // Only the default-domain fallback can end here; a missing default profile stops the
            // login with a localized error.
            if(targetDomain == null)
            {
                throw new Exception(LanguageSupport.GetStaticText("Domain_error"));
            }
            if (login.userName.Contains("@")==false)
            {
                var suffix = targetDomain.domainSuffixes.First();
                login.fullQualifiedUsername = login.userName;
            }
            else
            {
                login.fullQualifiedUsername = login.userName;
            }
            
            // Debug mode and a forced external target both override the resolved profile by
            // profileName, regardless of accessLevel; when both are set, the forced target wins
            // because it is applied last.
            if (Dorneria.Desktop.Core.Properties.Settings.Default.DebugMode)
            {
                targetDomain = _Networks.Domains
                    .Where(n => n.profileName == Dorneria.Desktop.Core.Properties.Settings.Default.DebugDomain)
                    .FirstOrDefault();
            }
            if (externalDomainForce)
            {
                targetDomain = _Networks.Domains
                    .Where(n => n.profileName == externalDomainForcedTarget)
                    .FirstOrDefault();
            }

            // The user's typed domain is overwritten with the chosen profile's domainName, and the
            // same credentials object becomes the session's.
            login.domain = targetDomain.domainName;
            Session.DomainInfo = targetDomain;
            Session.Credentials = login;
        }


        /// <summary>
        /// Disconnect failures are logged and traced, never thrown, so the session is always
        /// cleared afterward.
        /// </summary>
        public static void SignOut()
        {
            try
            {
                DisconnectRdp();
            }

            catch (Exception ex)
            {
                ErrorHandling.LogInformation(ErrorHandling.Severity.Warning, "RdpManagement.SignOut", ex);
                Trace.WriteLine(ex);
            }
            ClearSession();
        }

        private static void ClearSession()
        {
            RdpManagement.Session = new UserSession();
        }
        /// <summary>
        /// Builds JSON by hand with each name used both as Stack and as its one Resources entry,
        /// e.g. A and B give [{"Stack":"A","Resources":["A"]},{"Stack":"B","Resources":["B"]}].
        /// Without active collections it returns "{}".
        /// </summary>
        public static string GetCollectionsAvailable()
        {
            var szReturn = "";
            if (bHasCollections == true)
            {
                foreach(KeyValuePair<string, string> pair in diRDPCollections)
                {
                    if(szReturn=="")
                    {
                        szReturn = "[";
                    }
                    else
                    {
                        szReturn += ",";
                    }
                    szReturn = szReturn + "{\"Stack\":\"" + pair.Key + "\",\"Resources\":[\"" + pair.Key + "\"]}";
                }
                szReturn += "]";
            }
            else
            {
                szReturn = "{}";
            }
            return szReturn;
        }
        public static Dictionary<string, UserHardwareStacks> GetSessionRemoteResources()
        {
            return Session.ConnectInfo.userAssignedResources;
        }

        public static void AuthenticateToAdfs()
        {
        }
        public static void DoADFSAuthWithSamlToken()
        {
        }
        /// <summary>
        /// Reuses the last decoded RDP text and the current Session credentials; a null or empty
        /// text signs the user out instead.
        /// </summary>
        public static void reconnectRdp()
        {
            if (szMyRDString != null)
            {
                if (szMyRDString != "")
                {
                    ConnectRdp(szMyRDString);
                }
                else
                {
                    SignOut();
                }
            }
            else
            {
                SignOut();
            }
        }
        /// <summary>
        /// While collections are active, the first argument is a collection name: a name not in the
        /// dictionary throws KeyNotFoundException, and szRDPFileString is ignored. The chosen text
        /// is also stored for reconnect and disconnect.
        /// </summary>
        public static string ConnectRdp(String szHardwareString, String szRDPFileString)
        {
            if (bHasCollections == true)
            {
                szMyRDString = Base64Decode(diRDPCollections[szHardwareString]);
                return ConnectRdp(szMyRDString);
            }
            return ConnectRdp(szRDPFileString);
        }
        /// <summary>
        /// Returns "success", the exception message of a failed launch, or a localized version
        /// error when the client lacks MsRdpWorkspace3. SearchForBroker throws before any workspace
        /// call if the text has no workspace id.
        /// </summary>
        public static string ConnectRdp(String szRDPFileString)
        {
            MsRdpWebAccessLib.MsRdpClientShell oMsRdpClientShell = (MsRdpWebAccessLib.MsRdpClientShell)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("6A5B0C7C-5CCB-4F10-A043-B8DE007E1952")));
            if (oMsRdpClientShell.MsRdpWorkspace3 == null)
            {
                ErrorHandling.LogInformation(ErrorHandling.Severity.Error, "RdpManagement.ConnectRdp", notes: "Rdp workspace3 not found in device");
                return LanguageSupport.GetStaticText("RDP_version_error");
            }
            oMsRdpClientShell.RdpFileContents = szRDPFileString;
            string BrokerConnectionString = SearchForBroker(szRDPFileString);
            try
            {
                // Ends any earlier session for the same broker first; errors are ignored because
                // there may be nothing to disconnect.
                oMsRdpClientShell.MsRdpWorkspace3.DisconnectWorkspace(BrokerConnectionString);
            }
            catch
            {

            }
            try
            {
                // The broker string is passed as the workspace id and both URLs, with the
                // session's username and plain password.
                oMsRdpClientShell.MsRdpWorkspace3.StartWorkspaceEx(BrokerConnectionString, BrokerConnectionString, BrokerConnectionString, Session.Credentials.fullQualifiedUsername, Session.Credentials.password, null, 240, 0);
                oMsRdpClientShell.MsRdpWorkspace3.OnAuthenticated(BrokerConnectionString, Session.Credentials.fullQualifiedUsername);
                oMsRdpClientShell.Launch();
            }
            catch (Exception ex)
            {
                Session.IsLoggedIn = false;
                return ex.Message;
            }
            Session.IsLoggedIn = true;
            return "success";
        }

        /// <summary>
        /// Unlike ConnectRdp, this does not check MsRdpWorkspace3 for null and lets every exception
        /// reach the caller, which SignOut catches. Clearing the stored workspace credential also
        /// means a later connect has to supply credentials again.
        /// </summary>
        public static void DisconnectRdp()
        {
            MsRdpWebAccessLib.MsRdpClientShell oMsRdpClientShell = (MsRdpWebAccessLib.MsRdpClientShell)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("6A5B0C7C-5CCB-4F10-A043-B8DE007E1952")));
            var szBrokerString = SearchForBroker(szMyRDString);
            oMsRdpClientShell.MsRdpWorkspace3.DisconnectWorkspace(szBrokerString);
            oMsRdpClientShell.MsRdpWorkspace3.ClearWorkspaceCredential(szBrokerString);
        }

        /// <summary>
        /// Takes the value after the first "workspace id:s:", stopping at the first character
        /// outside letters, digits, '-', '_', '.', '/' and ':'. For example, "workspace
        /// id:s:rds01.corp.local\r\n" yields "rds01.corp.local". The match is case-sensitive, and
        /// no match throws InvalidOperationException.
        /// </summary>
        public static string SearchForBroker(string RdpData)
        {
            Regex rx = new Regex(@"(?<=workspace id:s:)[a-zA-Z0-9-_\.\/:]+");
            Match m = rx.Match(RdpData);

            if (m.Success)
            {
                return m.Value;
            }
            else
            {
                throw new InvalidOperationException(LanguageSupport.GetStaticText("Broker_error"));
            }
        }
        public static UserSession GetCurrentLoggedUserInformation()
        {
            return RdpManagement.Session;
        }
    }
}
