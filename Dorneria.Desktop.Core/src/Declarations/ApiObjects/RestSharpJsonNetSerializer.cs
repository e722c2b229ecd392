using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp.Serializers;

namespace Dorneria.Desktop.Core.Declarations.ApiObjects
{
    /// <summary>
    /// RestSharp's JSON serializer written over Json.NET: each property goes under the name its
    /// SerializeAs attribute gives, and under its own name when it has none.
    /// </summary>
    internal class RestSharpJsonNetSerializer : ISerializer
    {
        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, new JsonSerializerSettings { ContractResolver = new SerializeAsContractResolver() });
        }

        private class SerializeAsContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                SerializeAsAttribute serializeAs = member.GetCustomAttribute<SerializeAsAttribute>();
                if (serializeAs != null && serializeAs.Name != null)
                {
                    property.PropertyName = serializeAs.Name;
                }
                return property;
            }
        }
    }
}
