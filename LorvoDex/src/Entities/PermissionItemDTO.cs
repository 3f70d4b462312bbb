/*
 * Represents one permission entry and, through Children, a tree of nested entries, for
 * serialization. Every constructor starts Children as an empty list, so code that builds entries
 * can add children without a null check. An entry read from a message that lacks the element
 * doesn't get that list.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace LorvoDex.Entities {

    [DataContract]
    public class PermissionItemDTO {

        public PermissionItemDTO() {
            this.Children = new System.Collections.Generic.List<PermissionItemDTO>();
        }

        public PermissionItemDTO(int id) {
            this.ID = id;
            this.Children = new System.Collections.Generic.List<PermissionItemDTO>();
        }

        public PermissionItemDTO(int id, int Type, bool IsDefault, int Order) {
            this.ID = id;
            this.Type = Type;
            this.IsDefault = IsDefault;
            this.Order = Order;
            this.Children = new System.Collections.Generic.List<PermissionItemDTO>();
        }

        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public int Type { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public bool IsDefault { get; set; }

        /// <summary>
        /// This Order member is a data value of the entry. It is separate from the Order settings
        /// in the attributes, which fix the serialization order.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public int Order { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public List<PermissionItemDTO> Children { get; set; }

    }
}
