/*
 * Request body for creating a master data entity; only the name is sent.
 */
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    public class MasterDataEntityCreateRequest
    {
        [JsonProperty(PropertyName = "name")] 
        public string Name { get; set; }
    }
}
