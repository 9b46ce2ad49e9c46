/*
 * Holds the SAS URL string returned by the service.
 */
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage.Models
{
    public class SasResponse
    {
        [JsonProperty(PropertyName = "sasUrl")]
        public string SasUrl { get; set; }
    }
}
