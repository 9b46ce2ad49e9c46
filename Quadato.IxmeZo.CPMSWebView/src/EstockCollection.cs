/*
 * Shapes for collection data: a collection with name, id, sharing flag and last-change details,
 * and a response whose part ids come from the JSON field collectionPartIds.
 */
using Quadato.ObsaDex.Web;
using Newtonsoft.Json;    
using System;
using System.Collections.Concurrent;


namespace Quadato.IxmeZo.CPMSWebView
{
    public class Collection
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public bool Shared { get; set; }
        public DateTime LastModifiedDate { get; set; }
        /// <summary>
        /// Both identities start as new objects, so they stay non-null when the JSON omits them.
        /// </summary>
        public PartsManagementIdentity CreatedBy { get; set; } = new PartsManagementIdentity();
        public PartsManagementIdentity LastModifiedBy { get; set; } = new PartsManagementIdentity();
    }
    public class CollectionEntityInfoResponse
    {
        [JsonProperty("collectionPartIds")]
        public string[] entityIds;
    }
}
