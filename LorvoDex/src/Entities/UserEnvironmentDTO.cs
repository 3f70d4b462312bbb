/*
 * Gathers what a client needs about one user: the user's details, the active site, its theme, the
 * permission list and settings. User, ActiveSite and SiteTheme are required on the wire;
 * permissions and settings may be absent and then stay null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class UserEnvironmentDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public UserDetailDTO User { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public SiteItemDTO ActiveSite { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public SiteThemeDetailDTO SiteTheme { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public List<PermissionItemDTO> Permissions { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public BaseSettings Settings { get; set; }

        public UserEnvironmentDTO() { }
        /// <summary>
        /// Stores each reference as passed; none is copied or checked for null.
        /// </summary>
        public UserEnvironmentDTO(UserDetailDTO user, SiteItemDTO activeSite, SiteThemeDetailDTO siteTheme, List<PermissionItemDTO> permissions, BaseSettings settings) 
        {
            User = user; 
            ActiveSite = activeSite;
            SiteTheme = siteTheme;
            Permissions = permissions;
            Settings = settings;
        }
    }
}
