using Quadato.IdentityClient.Common;
using System;

namespace Quadato.IdentityClient.Core.Common
{
    #region Model classes

    /// <summary>
    /// A single user account. (Only one per application possible.)
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Vendor specific user id.
        /// </summary>
        public Guid Subject { get; set; } = Guid.Empty;

        /// <summary>
        /// Its name. In most cases the email address.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public string FirstName { get; set; } = string.Empty;

        /// <summary>
        /// The display name.
        /// </summary>
        public string DisplayName { get; set; } = string.Empty;

        /// <summary>
        /// Its email.
        /// </summary>
        public string Email { get; set; } = string.Empty;

        /// <summary>
        /// Url to avatar pixel graphic 100*100.
        /// </summary>
        public string PictureThumbnailUrl { get; set; } = string.Empty;

        /// <summary>
        /// Url to avatar pixel graphic 70*70.
        /// </summary>
        public string PictureUrl { get; set; } = string.Empty;

        /// <summary>
        /// Account state.
        /// </summary>
        public bool IsActive { get; set; } = true;
    }


    /// <summary> 
    /// An single user organization.
    /// </summary>
    public class Organization
    {
        /// <summary>
        /// An organization specific id.
        /// </summary>
        public Guid OrganizationId { get; set; } = Guid.Empty;

        /// <summary>
        /// Organization state
        /// </summary>
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// The name of the organization.
        /// </summary>
        public string CompanyName { get; set; } = string.Empty;
    }


    #endregion






    public class StateCache
    {
        public static System.Collections.Generic.Dictionary<string, string> ServiceUrlDic = new System.Collections.Generic.Dictionary<string, string>();

        public static string Host = string.Empty;

        public StateCache()
        {
        }


        /// <summary>
        /// Indicates that cloud authentication login using a browser has been aborted by closing the login or just by closing the browser.
        /// </summary>
        public static bool IsOperationCanceled { get; set; } = false;


        public static ErrorConectionType ConnectionError = ErrorConectionType.None;
    }
}
