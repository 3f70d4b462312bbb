/*
 * Carries a layer's ID, name, description, global flag and shared base item as a data contract
 * whose members are written in their Order values. Only ID is required on the wire; the other
 * members may be missing and then keep their type defaults.
 */
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Class for retrieving and setting media layer
    /// </summary>
    [DataContract]
    public class LayerItemDTO : IItemDTO
    {
        /// <summary>
        /// IsRequired makes deserialization fail when the ID element is missing from the message.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public bool IsGlobal { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public LayerItemDTO() { }

        /// <summary>
        /// Builds a reference to an existing layer by ID alone; Name, Description and BaseItem stay
        /// null and IsGlobal stays false.
        /// </summary>
        public LayerItemDTO(int id)
        {
            this.ID = id;
        }

        /// <summary>
        /// LayerItemDTO
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="Description"></param>
        /// <param name="isGlobal"></param>
        /// <param name="BaseItem"></param>
        public LayerItemDTO(int id, string name, string Description, bool isGlobal, BaseItemDTO BaseItem)
        {
            this.ID = id;
            this.Name = name;
            this.IsGlobal = isGlobal;
            this.BaseItem = BaseItem;
            this.Description = Description;
        }
    }
}
