/*
 * Describes one node of a tree view: ID, parent ID, name, description, online flag, node type and
 * identifier, with a Children list for the nodes below it. Both constructors start Children empty
 * and differ only in whether ParentId is set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class TreeViewItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public int ParentId { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public bool IsOnline { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public TreeViewItemTypes Type { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public List<TreeViewItemDTO> Children { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public string Identifier { get; set; }

        /// <summary>
        /// Leaves ParentId at 0 and Identifier null.
        /// </summary>
        public TreeViewItemDTO(int id, string name, string Description, bool IsOnline, TreeViewItemTypes Type)
        {
            this.Id = id;
            this.Name = name;
            this.IsOnline = IsOnline;
            this.Type = Type;
            this.Description = Description;
            this.Children = new List<TreeViewItemDTO>();
        }

        public TreeViewItemDTO(int id, int parentId, string name, string Description, bool IsOnline, TreeViewItemTypes Type)
        {
            this.Id = id;
            this.ParentId = parentId;
            this.Name = name;
            this.IsOnline = IsOnline;
            this.Type = Type;
            this.Description = Description;
            this.Children = new List<TreeViewItemDTO>();
        }

        /// <summary>
        /// This public field has no DataMember, so it is not part of the data contract. It is never
        /// serialized and stays false on a received object.
        /// </summary>
        public bool ShowInCalendar;
    }
}
