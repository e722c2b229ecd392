/*
 * Reads the login reply, adding the token, status, reason and RDP fields to the Status, Message
 * and ExtraData it inherits from BaseResponse.
 */
using RestSharp.Deserializers;

namespace Dorneria.Desktop.Core.Declarations.ApiObjects
{
    internal class LoginResponse : BaseResponse
    {
        [DeserializeAs(Name = "id_token")]
        public string IdToken { get; set; }
        [DeserializeAs(Name = "LoginStatus")]
        public string LoginStatus { get; set; }
        [DeserializeAs(Name = "ClientStatus")]
        public string ClientStatus { get; set; }
        [DeserializeAs(Name = "Reason")]
        public string Reason { get; set; }
        /// <summary>
        /// The wire key rdpString is camelCase, unlike the PascalCase status keys above.
        /// </summary>
        [DeserializeAs(Name = "rdpString")]
        public string rdpString { get; set; }
        
    }

}
