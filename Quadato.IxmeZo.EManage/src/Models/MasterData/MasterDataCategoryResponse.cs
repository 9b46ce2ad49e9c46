/*
 * Holds one category of master data items from the service, keyed by its category type string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    public class MasterDataCategoryResponse
    {
        public MasterDataCategoryResponse()
        {
        }

        [JsonProperty(PropertyName = "categoryType")]
        public string CategoryType { get; set; }

        /// <summary>
        /// Stays null when the JSON has no "items" array, since the constructor does not create a
        /// list.
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        public List<MasterDataItemResponse> Items { get; set; }
    }
}
