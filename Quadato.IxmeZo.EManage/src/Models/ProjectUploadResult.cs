/*
 * Holds the project id read from the "id" field of the upload reply.
 */
using Newtonsoft.Json;

namespace Quadato.IxmeZo.EManage.Models
{
  public class ProjectUploadResult
  {
    public ProjectUploadResult(string projectId)
    {
      ProjectId = projectId;
    }

    [JsonProperty("id")]
    public string ProjectId { get; set; }
  }
}
