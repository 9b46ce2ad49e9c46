/*
 * One sharing entry; with no JsonProperty names, JSON keys match the property names.
 */
namespace Quadato.IxmeZo.EManage.Models.MasterData
{
    public class SharingInfoDto
    {
        public string UserId { get; set; }
        public string OrganizationId { get; set; }
        public string OrganizationUserId { get; set; }
        public string Role { get; set; }
        public string Sharer { get; set; }
        public string ExpirationDate { get; set; }
    }
}
