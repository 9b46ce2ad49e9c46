/*
 * Wraps the list of items the service returns after a batch upload.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EManage.Models.MasterData
{
  public class MasterDataItemsUploadResponse
  {
    [JsonProperty(PropertyName = "masterDataItems")]
    public List<MasterDataItemResponse> MasterDataItems { get; set; }
  }
}
