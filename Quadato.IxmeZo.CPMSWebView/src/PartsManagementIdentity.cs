/*
 * A pair of GUIDs for an organization user and an organization, bound to lowercase JSON field
 * names.
 */
using Newtonsoft.Json;
using System;

namespace Quadato.IxmeZo.CPMSWebView
{
    public class PartsManagementIdentity
    {
        [JsonProperty("organizationuserid")]
        public Guid OrganizationUserId { get; set; }
        [JsonProperty("organization")]
        public Guid Organization { get; set; }
    }
}
