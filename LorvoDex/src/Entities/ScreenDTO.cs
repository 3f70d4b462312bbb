/*
 * Describes a screen with its player, type, activation flag, render properties and the layers
 * placed on it. Only ID is required on deserialization. ScreenLayers starts as an empty list only
 * through the parameterless constructor; the other two leave it null, so callers that add layers
 * need to check for it or create it first.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract()]
    public class ScreenDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        
        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        /// <summary>
        /// Holds a PlayerItemDTO rather than a full PlayerDTO.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public PlayerItemDTO Player { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public bool Activated { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public ScreenTypeDTO ScreenType { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public List<ScreenLayerDTO> ScreenLayers { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public RenderPropertiesDTO RenderProperties { get; set; }

        public ScreenDTO()
        {
            this.ScreenLayers = new List<ScreenLayerDTO>();
        }

        public ScreenDTO(int id)
        {
            this.ID = id;
        }

        public ScreenDTO(int id, string name, string description, bool activated)
        {
            this.ID = id;
            this.Name = name;
            this.Description = description;
            this.Activated = activated;
        }
    }
}
