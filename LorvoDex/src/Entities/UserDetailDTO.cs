/*
 * Holds the full record of one user for transfer: login name and password fields, contact data,
 * group memberships, profile, active site, private group and folder, lock state and
 * password-change flags. ID, Username, Password and Name are required on the wire; the rest may be
 * missing and then keep their type defaults. UserType is not a data member and is derived from
 * UserProfile each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// UserDetailDTO
    /// </summary>
    [DataContract]
    public class UserDetailDTO
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        ///<summary>The username of this user</summary>
        [DataMember(Order = 2, IsRequired = true)]
        public string Username { get; set; }
        
        /// <summary>
        /// Password
        /// </summary>
        [DataMember(Order = 3, IsRequired = true)]
        public string Password { get; set; }

        /// <summary>
        /// Fullname of the user
        /// </summary>
        [DataMember(Order = 4, IsRequired = true)]
        public string Name { get; set; }
       
        /// <summary>
        /// Description
        /// </summary>
        [DataMember(Order = 5, IsRequired = false)]
        public string Description { get; set; }

        /// <summary>
        /// Returns the usertype of this user
        /// </summary>
        public UserTypes UserType
        {
            // It has no setter, so the value can change only through UserProfile.
            get
            {
                // With no profile attached, as after the parameterless constructor, the user
                // counts as UserTypes.Normal.
                if (UserProfile == null)
                {
                    return UserTypes.Normal;
                }
                else
                {
                    return UserProfile.UserType;
                }
            }
        }

        /// <summary>
        /// Groups of this user
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public List<GroupItemDTO> Groups { get; set; }
       
        /// <summary>
        /// Email
        /// </summary>
        [DataMember(Order = 8, IsRequired = false)]
        public string Email{ get; set; }
       
        /// <summary>
        /// WebBrowser
        /// </summary>
        [DataMember(Order = 9, IsRequired = false)]
        public string WebBrowser { get; set; }
      
        /// <summary>
        /// LastLogin
        /// </summary>
        [DataMember(Order = 11, IsRequired = false)]
        public DateTime LastLogin { get; set; }
      
        /// <summary>
        /// EncryptedPassword
        /// </summary>
        [DataMember(Order = 12, IsRequired = false)]
        public string EncryptedPassword { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        /// <summary>
        /// This is the source of UserType; when it is null, UserType reports Normal.
        /// </summary>
        [DataMember(Order = 14, IsRequired = false)]
        public UserProfileItemDTO UserProfile { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public SiteItemDTO ActiveSite { get; set; }

        /// <summary>
        /// It is optional, so a message without it leaves it false.
        /// </summary>
        [DataMember(Order = 16, IsRequired = false)]
        public bool ChangePasswordOnFirstLogon { get; set; }

        /// <summary>
        /// Stays DateTime.MinValue unless set, as does LastLogin.
        /// </summary>
        [DataMember(Order = 17, IsRequired = false)]
        public DateTime LastChangedPassword { get; set; }

        [DataMember(Order = 18, IsRequired = false)]
        public string Settings { get; set; }

        /// <summary>
        /// The users private group
        /// </summary>
        [DataMember(Order = 19, IsRequired = false)]
        public GroupItemDTO PrivateUserGroup { get; set; }

        [DataMember(Order = 20, IsRequired = false)]
        public FolderItemDTO PrivateUserFolder { get; set; }

        [DataMember(Order = 21, IsRequired = false)]
        public bool IsLocked { get; set; }

        /// <summary>
        /// Free text held next to IsLocked; nothing in this class ties the two together.
        /// </summary>
        [DataMember(Order = 22, IsRequired = false)]
        public string LockReason { get; set; }

        /// <summary>
        /// UserDetailDTO
        /// </summary>
        public UserDetailDTO()
        {
            // Groups starts empty so callers can add memberships directly. A deserialized message
            // that omits Groups leaves it null, since DataContractSerializer runs no constructor.
            Groups = new List<GroupItemDTO>();
        }
    }
}
