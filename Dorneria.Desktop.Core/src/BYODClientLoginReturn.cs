/*
 * Carries a login reply deserialized by Newtonsoft.Json. Each JsonProperty attribute maps a
 * camel-case JSON key to a string property, which stays null when that key is absent.
 */
using Newtonsoft.Json;

namespace Dorneria.Desktop.Core
{
    class BYODClientLoginReturn
    {
        [JsonProperty("loginStatus")]
        public string szLoginStatus { get; set; }

        [JsonProperty("clientStatus")]
        public string szClientStatus { get; set; }

        [JsonProperty("reason")]
        public string szReason { get; set; }

        [JsonProperty("rdpString")]
        public string szRdpString { get; set; }

        [JsonProperty("imageUrl")]
        public string szImageURL { get; set; }
    }
}
