/*
 * Plain data holders for an upload. Project carries a project's identifiers, version, name and
 * description text, languages, page and device structure lists with their expand flags, loosely
 * typed property data, and an upload status string. ProjectUploadContext pairs one Project with a
 * set of service endpoint strings and an access token.
 */
using System.Collections.Generic;

namespace Quadato.IxmeZo.StoreShareView.Upload
{

    public class Project
    {
        public string UniqueId { get; set; }
        public string Id { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string EplVersion { get; set; }
        public List<string> Languages { get; set; }
        public List<string> PageStructure { get; set; }
        public bool ExpandPageStructure { get; set; }
        public List<string> DeviceStructure { get; set; }
        public bool ExpandDeviceStructure { get; set; }
        /// <summary>
        /// Properties and PropertyNames are dynamic lists, so the shape of their elements is not
        /// checked at compile time.
        /// </summary>
        public List<dynamic> Properties { get; set; }
        public List<dynamic> PropertyNames { get; set; }
        public string UploadStatus { get; set; }
    }

    public class ProjectUploadContext
    {
        public Project Project { get; set; }
        public string ServiceUrlProject { get; set; }
        public string ServiceUrlPages { get; set; }
        public string ServiceUrlSvgFiles { get; set; }
        public string ServiceUrlFiles { get; set; }
        public string ServiceUrlDeletions { get; set; }
        public string ServiceUrlDevices { get; set; }
        public string ServiceUrlLayoutSpaces { get; set; }
        public string ServiceUrlPropertyList { get; set; }
        public string ServiceUrlEppFile { get; set; }
        public string AccessToken { get; set; }
    }

}
