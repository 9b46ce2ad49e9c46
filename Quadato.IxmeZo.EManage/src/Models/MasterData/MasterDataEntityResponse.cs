/*
 * An entity as the service returns it, with its categories, identity information, dates, sharing
 * list and size.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    public class MasterDataEntityResponse
    {
        /// <summary>
        /// SharingInfos starts as an empty list; because nulls are ignored, a missing or null
        /// "sharingInfos" leaves it empty instead of null.
        /// </summary>
        public MasterDataEntityResponse()
        {
            this.SharingInfos = new List<SharingInfoDto>();
        }

        [JsonProperty(PropertyName = "id")] 
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")] 
        public string Name { get; set; }

        /// <summary>
        /// Not initialized, so this is null when the JSON has no "categories".
        /// </summary>
        [JsonProperty(PropertyName = "categories")]
        public List<MasterDataCategoryResponse> Categories { get; set; }

        [JsonProperty(PropertyName = "userIdentityInformation", NullValueHandling = NullValueHandling.Ignore)]
        public UserIdentityInformationDto UserIdentityInformation { get; set; }

        [JsonProperty(PropertyName = "lastEditorInformation", NullValueHandling = NullValueHandling.Ignore)]
        public UserIdentityInformationDto LastEditorInformation { get; set; }

        /// <summary>
        /// Not nullable, so a missing value leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "creationDate")]
        public System.DateTime CreationDate { get; set; }

        /// <summary>
        /// Nullable, unlike CreationDate, so an entity with no edit date reads as null rather than
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "lastEdited", NullValueHandling = NullValueHandling.Ignore)]
        public System.DateTime? LastEdited { get; set; }

        [JsonProperty(PropertyName = "sharingInfos", NullValueHandling = NullValueHandling.Ignore)]
        public List<SharingInfoDto> SharingInfos { get; set; }

        [JsonProperty(PropertyName = "size")]
        public long Size { get; set; }
    }
}
