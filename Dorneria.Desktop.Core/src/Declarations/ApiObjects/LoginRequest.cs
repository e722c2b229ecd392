/*
 * Builds the login request body that RestSharp serializes, with each SerializeAs attribute fixing
 * the exact wire key whatever the C# property name is. Keys keep the casing the server expects, so
 * most are PascalCase while username and password stay lowercase.
 */
using RestSharp.Serializers;

namespace Dorneria.Desktop.Core.Declarations.ApiObjects
{

    internal class LoginRequest
    {
        /// <summary>
        /// The wire name is written out explicitly, so renaming the property does not change the
        /// serialized key.
        /// </summary>
        [SerializeAs(Name = "username")]
        public string username { get; set; }

        /// <summary>
        /// The same lowercase key is used here, unlike the PascalCase keys on the properties below.
        /// </summary>
        [SerializeAs(Name = "password")]
        public string password { get; set; }
        /// <summary>
        /// RDPPassword
        /// </summary>
        [SerializeAs(Name = "RDPPassword")]
        public string RdpPassword { get; set; }
        /// <summary>
        /// PasswordClear
        /// </summary>
        [SerializeAs(Name = "PasswordClear")]
        public string PasswordClear { get; set; }
        /// <summary>
        /// Login
        /// </summary>
        [SerializeAs(Name = "Login")]
        public string Login { get; set; }
        /// <summary>
        /// IPAddress
        /// </summary>
        [SerializeAs(Name = "IPAddress")]
        public string IPAddress { get; set; }
        /// <summary>
        /// ComputerName
        /// </summary>
        [SerializeAs(Name = "ComputerName")]
        public string ComputerName { get; set; }
        /// <summary>
        /// OSVersion
        /// </summary>
        [SerializeAs(Name = "OSVersion")]
        public string OSVersion { get; set; }
        /// <summary>
        /// MFACode
        /// </summary>
        [SerializeAs(Name = "MfaCode")]
        public string MfaCode { get; set; }
       
    }
}
