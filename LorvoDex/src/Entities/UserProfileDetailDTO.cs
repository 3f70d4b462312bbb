/*
 * Full detail of a user profile: its users, permissions, user type, settings, dashboard and a
 * Default flag. Type always returns GroupTypes.UserProfile and has no DataMember, so it is never
 * serialized and both sides derive it locally. The parameterless constructor prepares non-null
 * collections and nested objects for editing, while the long constructor stores its arguments as
 * given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;


namespace LorvoDex.Entities
{
    [DataContract]
    public class UserProfileDetailDTO : IDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string LDAPName { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public List<UserDTO> Users { get; set; }

        /// <summary>
        /// Required on the wire, and false unless set.
        /// </summary>
        [DataMember(Order = 6, IsRequired = true)]
        public bool Default { get; set; }
        
        /// <summary>
        /// Required on the wire. The parameterless constructor sets it to UserTypes.Normal.
        /// </summary>
        [DataMember(Order = 7, IsRequired = true)]
        public UserTypes UserType { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public List<PermissionItemDTO> Permissions { get; set; }

        /// <summary>
        /// Order values need not be consecutive, because the serializer only sorts by them.
        /// </summary>
        [DataMember(Order = 10, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public BaseSettings Settings { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public DashboardItemDTO Dashboard { get; set; }

        public GroupTypes Type
        {
            get
            {

                return GroupTypes.UserProfile;
            }

        }

        /// <summary>
        /// Creates empty Users and Permissions lists and new BaseDetailDTO, BaseSettings and
        /// DashboardItemDTO instances, so callers can work on nested members without null checks.
        /// Description, LDAPName and Name stay null.
        /// </summary>
        public UserProfileDetailDTO()
        {

            UserType = UserTypes.Normal;
            Users = new List<UserDTO>();
            Permissions = new List<PermissionItemDTO>();
            BaseDetail = new BaseDetailDTO();
            Settings = new BaseSettings();
            Dashboard = new DashboardItemDTO();
        }



        /// <summary>
        /// Assigns each argument directly. Lists and nested objects are shared with the caller, not
        /// copied, and a null argument leaves its member null.
        /// </summary>
        public UserProfileDetailDTO(int id, string name, string Description, string LDAPName, List<UserDTO> Users, List<PermissionItemDTO> Permissions, bool Default, UserTypes UserType, BaseDetailDTO baseDetail, BaseSettings settings, DashboardItemDTO dashboard)
        {

            ID = id;
            Name = name;
            this.Description = Description;
            this.LDAPName = LDAPName;
            this.Users = Users;
            BaseDetail = baseDetail;
            this.Default = Default;
            this.UserType = UserType;
            this.Permissions = Permissions;
            Settings = settings;
            Dashboard = dashboard;
        }

    }
}
