/*
 * Holds the access token and service URLs for one call, built from JSON by GenerateFromJson. Every
 * member except the token ignores null values, so they are left out when serialized and left at
 * their defaults when the incoming JSON gives them as null.
 */
using Quadato.IxmeZo.EManage.Models.MasterData;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quadato.IxmeZo.EManage.Models
{
  public class EmanageContext
  {
    /// <summary>
    /// No NullValueHandling here, so a null token is written out as an explicit JSON null.
    /// </summary>
    [JsonProperty(PropertyName = "accessToken")]
    public string AccessToken { get; set; }

    [JsonProperty(PropertyName = "projectUploadUrl", NullValueHandling = NullValueHandling.Ignore)]
    public string ProjectUploadUrl { get; set; }

    [JsonProperty(PropertyName = "projectGetSasUrl", NullValueHandling = NullValueHandling.Ignore)]
    public string ProjectGetSasUrl { get; set; }

    /// <summary>
    /// Free-form string pairs; stays null when the JSON gives no "parameters" object.
    /// </summary>
    [JsonProperty(PropertyName = "parameters", NullValueHandling = NullValueHandling.Ignore)]
    public Dictionary<string, string> Parameters { get; set; }

    [JsonProperty(PropertyName = "masterDataEntityUrl", NullValueHandling = NullValueHandling.Ignore)]
    public string MasterDataEntityUrl { get; set; }

    [JsonProperty(PropertyName = "masterDataItemGetAllUrl", NullValueHandling = NullValueHandling.Ignore)]
    public string MasterDataItemGetAllUrl { get; set; }

    [JsonProperty(PropertyName = "masterDataItemDeleteUrl", NullValueHandling = NullValueHandling.Ignore)]
    public string MasterDataItemDeleteUrl { get; set; }

    [JsonProperty(PropertyName = "masterDataItemUploadUrl", NullValueHandling = NullValueHandling.Ignore)]
    public string MasterDataItemUploadUrl { get; set; }
    
    [JsonProperty(PropertyName = "masterDataItemGetSasUrl", NullValueHandling = NullValueHandling.Ignore)]
    public string MasterDataItemGetSasUrl { get; set; }
    
    /// <summary>
    /// Carries the scheme in DTO form, with plain strings in place of multi-language names.
    /// </summary>
    [JsonProperty(PropertyName = "masterDataSchemeInfo", NullValueHandling = NullValueHandling.Ignore)]
    public MasterDataSchemeInfoDto MasterDataSchemeInfo { get; set; }
    
    [JsonProperty(PropertyName = "masterDataCloudSchemeName", NullValueHandling = NullValueHandling.Ignore)]
    public string MasterDataCloudSchemeName { get; set; }

    [JsonProperty(PropertyName = "masterDataId", NullValueHandling = NullValueHandling.Ignore)]
    public string MasterDataId { get; set; }

    /// <summary>
    /// Uses Newtonsoft defaults: a JSON "null" gives a null context, and malformed JSON makes the
    /// deserializer throw rather than return a partial object.
    /// </summary>
    public static EmanageContext GenerateFromJson(string json)
    {
      return JsonConvert.DeserializeObject<EmanageContext>(json);
    }
  }
}
