/*
 * Receives a user's directory profile from the API, mapping camelCase JSON keys onto PascalCase
 * properties through RestSharp's DeserializeAs attributes. Every field is a string, so
 * numeric-looking values such as employeeNumber and phone keep their text form. A key missing from
 * the reply leaves its property null.
 */
using RestSharp.Deserializers;

namespace Dorneria.Desktop.Core.Declarations.ApiObjects
{
    internal class UserInfoResponse
    {
        [DeserializeAs(Name = "id")]
        public string Id { get; set; }
        [DeserializeAs(Name = "distinguishedName")]
        public string DistinguishedName { get; set; }
        [DeserializeAs(Name = "displayName")]
        public string DisplayName { get; set; }
        [DeserializeAs(Name = "phone")]
        public string Phone { get; set; }
        [DeserializeAs(Name = "employeeNumber")]
        public string EmployeeNumber { get; set; }
        [DeserializeAs(Name = "title")]
        public string Title { get; set; }
        [DeserializeAs(Name = "partnerId")]
        public string PartnerId { get; set; }
        [DeserializeAs(Name = "userPrincipalName")]
        public string UserPrincipalName { get; set; }
        [DeserializeAs(Name = "firstName")]
        public string FirstName { get; set; }
        [DeserializeAs(Name = "lastName")]
        public string LastName { get; set; }
        [DeserializeAs(Name = "email")]
        public string Email { get; set; }
        [DeserializeAs(Name = "fullName")]
        public string FullName { get; set; }
    }

}
