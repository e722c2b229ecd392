// Stand-in for the portal service and the health-check host, started as
// "PortalService.exe PORT USERS-FILE". It serves, on http://127.0.0.1:PORT/:
//   GET  api/publickey                       the public half of a key pair made at start
//   POST api/authenticate2                   sign-in against the users file
//   GET  healthcheck/testdown.php            a download payload
//   POST healthcheck/UploadBandwidthTest.php reads the posted image
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace PortalService
{
    public class PortalStandIn
    {
        private readonly RSACryptoServiceProvider keyPair = new RSACryptoServiceProvider(2048);
        private readonly string usersFile;

        private PortalStandIn(string usersFile)
        {
            this.usersFile = usersFile;
        }

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("Portal stand-in listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts serving on a background thread and returns the listener, which stops it.
        /// </summary>
        public static HttpListener Start(int port, string usersFile)
        {
            PortalStandIn service = new PortalStandIn(usersFile);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    service.Answer(context);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            byte[] body;
            string path = context.Request.Url.AbsolutePath;
            using (MemoryStream posted = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(posted);
                if (path == "/api/publickey")
                {
                    body = Json(new Dictionary<string, object> { { "key", keyPair.ToXmlString(false) } });
                }
                else if (path == "/api/authenticate2" && context.Request.HttpMethod == "POST")
                {
                    body = Json(Authenticate(Encoding.UTF8.GetString(posted.ToArray())));
                }
                else if (path == "/healthcheck/testdown.php")
                {
                    body = new byte[1000000];
                }
                else if (path == "/healthcheck/UploadBandwidthTest.php" && posted.Length > 0)
                {
                    body = Encoding.UTF8.GetBytes("received " + posted.Length + " bytes");
                }
                else
                {
                    status = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = path.StartsWith("/api/") ? "application/json" : "application/octet-stream";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The password comes as the comma-separated decimal bytes of RSA PKCS#1 v1.5 over its
        /// UTF-16 text. A success lists the user's collections last.
        /// </summary>
        private Dictionary<string, object> Authenticate(string requestJson)
        {
            Dictionary<string, object> request = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(requestJson);
            string password = "";
            try
            {
                byte[] encrypted = ((string)request["password"]).Split(',').Select(byte.Parse).ToArray();
                password = Encoding.Unicode.GetString(keyPair.Decrypt(encrypted, false));
            }
            catch (Exception)
            {
            }
            string[] user = File.ReadAllLines(usersFile)
                .Where(line => !line.StartsWith("#") && line.Trim().Length > 0)
                .Select(line => line.Split('|'))
                .FirstOrDefault(fields => fields[0] == request["username"] as string);

            string reason = null;
            if (user == null || user[1] != password)
                reason = "invalid_credentials";
            else if (user[2] == "pending")
                reason = "mfa_registration_pending";
            else if (user[2] != request["MfaCode"] as string)
                reason = "mfa_auth_failed";
            if (reason != null)
            {
                return new Dictionary<string, object> { { "loginStatus", "Failed" }, { "reason", reason } };
            }

            List<object> collections = user[3].Split(';').Select(collection => collection.Split(','))
                .Select(fields => (object)new Dictionary<string, object>
                {
                    { "collectionName", fields[0] },
                    { "rdpString", Convert.ToBase64String(Encoding.UTF8.GetBytes("full address:s:" + fields[1] + "\r\nworkspace id:s:" + fields[2] + "\r\n")) }
                }).ToList();
            return new Dictionary<string, object>
            {
                { "loginStatus", "Success" },
                { "id_token", Guid.NewGuid().ToString("N") },
                { "rdpString", ((Dictionary<string, object>)collections[0])["rdpString"] },
                { "collections", collections }
            };
        }

        private static byte[] Json(object value)
        {
            return Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(value));
        }
    }
}
