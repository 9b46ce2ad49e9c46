/*
 * One master data item from the service: file name, ids, category and path, blob details, editor
 * information and timestamps.
 */
using Quadato.DorvaLix.DataModel;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    public class MasterDataItemResponse 
    {
        public MasterDataItemResponse()
        {
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
       
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        
        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }

        [JsonProperty(PropertyName = "blobInfo")]
        public ProjectStoreBlobInfo BlobInfo { get; set; }

        [JsonProperty(PropertyName = "masterDataEntityId")]
        public string MasterDataEntityId { get; set; }

        [JsonProperty(PropertyName = "categoryType")]
        public string CategoryType { get; set; }
        
        [JsonProperty(PropertyName = "userIdentityInformation", NullValueHandling = NullValueHandling.Ignore)]
        public UserIdentityInformationDto UserIdentityInformation { get; set; }

        [JsonProperty(PropertyName = "lastEditorInformation", NullValueHandling = NullValueHandling.Ignore)]
        public UserIdentityInformationDto LastEditorInformation { get; set; }
        
        /// <summary>
        /// MasterDataDiff compares this value with the local file's modification time. If the JSON
        /// lacks it, the value is DateTime.MinValue, so in upload mode any local copy counts as
        /// newer.
        /// </summary>
        [JsonProperty(PropertyName = "lastEdited")]
        public System.DateTime LastEdited { get; set; }

        [JsonProperty(PropertyName = "creationDate")]
        public System.DateTime CreationDate { get; set; }

        /// <summary>
        /// Copied from the ShouldExtract flag sent in the upload payload.
        /// </summary>
        [JsonProperty(PropertyName = "shouldExtract")]
        public bool ShouldExtract { get; set; }
    
        [JsonProperty(PropertyName = "masterDataOriginalName")]
        public string MasterDataOriginalName { get; set; }

        /// <summary>
        /// Returns the plain concatenation of category type, path and original name, with no
        /// hashing. C# treats null parts as empty, so ("Parts", null, "a.zip") yields "Partsa.zip".
        /// Different splits can also collide, for example "ab"+"c" and "a"+"bc".
        /// </summary>
        public string GetHash()
        {
            var str = this.CategoryType + this.Path + this.MasterDataOriginalName;
            return str;
        }

    }
}
