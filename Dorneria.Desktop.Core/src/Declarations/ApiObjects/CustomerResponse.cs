/*
 * Maps an API customer record's lowercase JSON keys onto an id, name and URL for RestSharp
 * deserialization.
 */
using RestSharp.Deserializers;

namespace Dorneria.Desktop.Core.Declarations.ApiObjects
{
    internal class CustomerResponse
    {
        [DeserializeAs(Name = "id")]
        public string Id { get; set; }

        [DeserializeAs(Name = "name")]
        public string Name { get; set; }

        [DeserializeAs(Name = "url")]
        public string Url { get; set; }
    }

}
