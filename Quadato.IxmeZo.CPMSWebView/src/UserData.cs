/*
 * JSON shapes for account lookups: the user, organization and organization-user GUIDs, an
 * organization name, and a role name with its rights, each bound to a camel-case field name.
 */
using Quadato.ObsaDex.Web;
using Newtonsoft.Json;
using System;

namespace Quadato.IxmeZo.CPMSWebView
{
    public class UserInfo
    {
        [JsonProperty("organizationUserId")]
        public System.Guid OrganizationUserId { get; set; }
        [JsonProperty("organizationId")]
        public System.Guid OrganizationId { get; set; }
        [JsonProperty("userId")]
        public System.Guid UserId { get; set; }
    }

    public class Organization
    {
        [JsonProperty("organizationName")]
        public string Name { get; set; }
    }
    public class UserRole
    {
        [JsonProperty("role")]
        public string Name { get; set; }
        [JsonProperty("rights")]
        public string[] Rights { get; set; }
    }
}
