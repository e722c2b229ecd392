/*
 * Tracks one user's login state, credentials, connection details and cookies for calls to
 * ValneVex. The constructor creates the cookie container and connection info so both start
 * non-null, while Credentials, DomainInfo and the token strings stay null until assigned.
 */
using System;
using System.Net;

namespace Dorneria.Desktop.Core.Declarations
{
    public enum AuthenticationStatus
    {
        NotAuthenticated,
        Authenticated,
        AuthenticationFailed,
        NotAuthorized
    }

    public class UserSession
    {
        public UserSession()
        {
            ValneVexCookies = new CookieContainer();
            ConnectInfo = new ConnectionsInformation();
        }

        public bool IsLoggedIn { get; set; }

        public LoginCredentials Credentials { get; set; }

        public string szRDPFileString { get; set; }
        public ConnectionsInformation ConnectInfo { get; set; }

        public DomainConfig DomainInfo { get; set; }

        public string SamlToken { get; set; }

        /// <summary>
        /// Returns SamlToken unchanged, or an empty string when it is null; it reads SamlToken and
        /// not the separate samlToken property.
        /// </summary>
        public string SamlTokenEncoded
        {
            get
            {
                if (this.SamlToken == null)
                    return string.Empty;
                else
                    return this.SamlToken;
            }
        }

        /// <summary>
        /// Defaults to NotAuthenticated, the enum's first member and zero value.
        /// </summary>
        public AuthenticationStatus AuthenticationStatus { get; set; }
        public String AuthenticationMessage { get; set; }
        public string samlToken { get; set; }
        public CookieContainer ValneVexCookies { get; set; }
    }
}
