/*
 * Carries a user over a data contract and implements IItemDTO. Only ID, Username and Name are
 * required; the online state, profile, user type, base item and locked flag are optional. The
 * one-argument constructor builds a reference that holds only the ID, while the full constructor
 * sets every member.
 */
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// A User.
    /// </summary>
    [DataContract]
    public class UserDTO : IItemDTO
    {
        [DataMember(IsRequired = true, Order = 1)]
        public int ID
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 2)]
        public string Username
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 3)]
        public string Name
        {
            get;
            set;
        }


        /// <summary>
        /// Order values 4 and 8 are unused; the serialiser only sorts by Order, so the gaps change
        /// nothing.
        /// </summary>
        [DataMember(IsRequired = false, Order = 5)]
        public bool IsOnline
        {
            get;
            set;
        }
        [DataMember(IsRequired = false, Order = 6)]
        public string UserProfile
        {
            get;
            set;
        }

        [DataMember(IsRequired = false, Order = 7)]
        public UserTypes UserType
        {
            get;
            set;
        }
        [DataMember(IsRequired = false, Order = 9)]
        public BaseItemDTO BaseItem
        {
            get;
            set;
        }
        [DataMember(IsRequired = false, Order = 10)]
        public bool IsLocked
        {
            get;
            set;
        }

        public UserDTO()
        {
        }

        /// <summary>
        /// Constructs a reference
        /// </summary>
        public UserDTO(int id)
        {
            this.ID = id;
        }

        /// <summary>
        /// Creating a full DTO
        /// </summary>
        public UserDTO(int id, string userName, string name, bool Reference, bool IsOnline, string UserProfile, UserTypes UserType, BaseItemDTO BaseItem, bool IsLocked)
        {
            this.ID = id;
            this.Username = userName;
            this.Name = name;
            this.IsOnline = IsOnline;
            this.UserProfile = UserProfile;
            this.UserType = UserType;
            this.BaseItem = BaseItem;
            this.IsLocked = IsLocked;
        }
    }
}
