/*
 * Organization, organization-user and user ids identifying a creator or editor.
 */
namespace Quadato.IxmeZo.EManage.Models
{
    public class UserIdentityInformationDto
    {
        public string OrganizationId { get; set; }
        public string OrganizationUserId { get; set; }
        public string UserId { get; set; }
    }
}
