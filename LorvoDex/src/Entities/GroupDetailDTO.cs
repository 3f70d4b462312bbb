/*
 * Holds one group, with its users, screens, layers, triggers, parent, path, type and calendar
 * flag, as a data contract for serialization. The parameterless constructor suits building a group
 * in pieces: every list starts empty, the strings start empty, ShowInCalendar starts true and
 * BaseDetail is a new object. The full constructor stores each argument as given, so lists are
 * shared with the caller and nulls stay null. The data contract serializer doesn't run either
 * constructor when reading, so a member missing from a message keeps its type's default value.
 */
using System;
using LorvoDex.Interfaces;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace LorvoDex.Entities
{
    [DataContract]
    public class GroupDetailDTO
    {
        public GroupDetailDTO() {

            //Initialize contained list, since it is possible that we build up a GroupDetail in pieces and would forget about appending.
            this.Users = new List<UserDTO>();
            this.Layers = new List<LayerItemDTO>();
            this.ScreenAccess = new List<ScreenItemDTO>();
            this.Triggers = new List<TriggerItemDTO>();

            //Set reasonable defaults as well
            this.ShowInCalendar = true;
            this.BaseDetail = new BaseDetailDTO();

            //Initialize string properties
            this.Description = "";
            this.LDAPName = "";

        }

        /// <summary>
        /// Lists are stored by reference, so later changes made through the caller's list show up
        /// here. Description and LDAPName are not replaced with empty strings when null.
        /// </summary>
        public GroupDetailDTO(int id, string name, string Description, string LDAPName, List<UserDTO> Users, List<ScreenItemDTO> ScreenAccess, List<LayerItemDTO> layers, List<TriggerItemDTO> triggers, GroupItemDTO Parent, string Path, GroupTypes Type, bool ShowInCalendar, BaseDetailDTO BaseDetail) {
            this.ID = id;
            this.Name = name;
            this.Description = Description;
            this.LDAPName = LDAPName;
            this.Users = Users;
            this.ScreenAccess = ScreenAccess;
            this.Layers = layers;
            this.Triggers = triggers;
            this.Parent = Parent;
            this.Path = Path;
            this.Type = Type;
            this.ShowInCalendar = ShowInCalendar;
            this.BaseDetail = BaseDetail;
        }

        /// <summary>
        /// ID and Name are the only members marked IsRequired, so reading a message that lacks
        /// either element fails; all other members may be absent.
        /// </summary>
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

        [DataMember(Order = 6, IsRequired = false)]
        public List<ScreenItemDTO> ScreenAccess { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public List<LayerItemDTO> Layers { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public GroupItemDTO Parent { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public string Path { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public GroupTypes Type { get; set; }

        [DataMember(Order = 16, IsRequired = false)]
        public bool ShowInCalendar { get; set; }

        [DataMember(Order = 20, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order = 21, IsRequired = false)]
        public List<TriggerItemDTO> Triggers { get; set; }

    }
}
