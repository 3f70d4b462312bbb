/*
 * Describes one piece of content offered for import: a required Identifier plus an optional
 * display name and tree item type. The three-argument constructor assigns through this. because
 * its parameters share the property names.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities.Import
{
    [DataContract]
    public class ImportContentDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public String Identifier { get; set; }
        [DataMember(Order = 2, IsRequired = false)]
        public String Name { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public TreeViewItemTypes ItemType { get; set; }

        public ImportContentDTO() { }

        public ImportContentDTO(string Identifier, string Name, TreeViewItemTypes ItemType) { this.Identifier = Identifier; this.Name = Name; this.ItemType = ItemType; }
    }
}
