/*
 * Storage blob details for an item: name, date, size and whether it can be downloaded.
 */
using Newtonsoft.Json;
using System;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    public class ProjectStoreBlobInfo
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        
        [JsonProperty(PropertyName = "date")]
        public DateTime Date { get; set; }
        
        [JsonProperty(PropertyName = "size")]
        public long Size { get; set; }
        
        [JsonProperty(PropertyName = "isDownloadAble")]
        public bool IsDownloadAble { get; set; }
    }
}
