/*
 * Summary of a user profile: identity, LDAP name, Default flag, user type, base item and
 * dashboard. Type always returns GroupTypes.UserProfile and, having no DataMember, is not
 * serialized.
 */
using System.Runtime.Serialization;
using LorvoDex.Interfaces;


namespace LorvoDex.Entities
{
    [DataContract]
    public class UserProfileItemDTO : IItemDTO, IGroupItemDTO
    {


        /// <summary>
        /// Every data member in this class is marked required. A message missing any of them, such
        /// as Dashboard, fails to deserialize.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Description { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public string LDAPName { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public bool Default { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public UserTypes UserType { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public BaseItemDTO BaseItem { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public DashboardItemDTO Dashboard { get; set; }

        public GroupTypes Type
        {
            get
            {

                return GroupTypes.UserProfile;
            }
        }

        /// <summary>
        /// Leaves every reference member null and Default false. A member must be assigned before
        /// it is sent, or it goes out as null.
        /// </summary>
        public UserProfileItemDTO()
        {

        }

        /// <summary>
        /// Sets only ID. The other members stay null or default.
        /// </summary>
        public UserProfileItemDTO(int id)
        {
            ID = id;
        }

        /// <summary>
        /// Assigns every data member. BaseItem and dashboard are stored by reference, so changes
        /// the caller makes to them later show through.
        /// </summary>
        public UserProfileItemDTO(int id, string name, string description, string ldapName, bool Default, UserTypes UserType, BaseItemDTO BaseItem, DashboardItemDTO dashboard)
        {
            ID = id;
            Name = name;
            Description = description;
            LDAPName = ldapName;

            this.BaseItem = BaseItem;
            this.Default = Default;
            this.UserType = UserType;
            Dashboard = dashboard;

        }

    }
}
