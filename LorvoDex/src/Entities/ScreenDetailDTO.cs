/*
 * Describes one screen for serialization, with its player, screen type, layout, layers, groups,
 * bookings, render properties and license flag. The parameterless constructor starts layers,
 * groups and bookings as empty lists and RenderProperties as a new object. The full constructor
 * stores each argument as given, so lists are shared with the caller and nulls stay null. Only ID
 * is required when reading; everything else may be absent.
 */
using LorvoDex.Interfaces;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ScreenDetailDTO
    {

        /// <summary>
        /// The template argument becomes ScreenLayout. The parameter order differs from the Order
        /// values, and only the Order values decide the serialized order.
        /// </summary>
        public ScreenDetailDTO(
            int id,
            string name,
            string description,
            PlayerItemDTO player,
            bool activated,
            ScreenTypeDTO screenType,
            ScreenLayoutItemDTO template,
            List<LayerItemDTO> layers,
            List<GroupItemDTO> groups,
            RenderPropertiesDTO renderProperties,
            bool HasLicense,
            List<BookingItemDTO> Bookings,
            BaseDetailDTO BaseDetail) {
            this.ID = id;
            this.Name = name;
            this.Description = description;
            this.Player = player;
            this.Activated = activated;
            this.ScreenType = screenType;
            this.ScreenLayout = template;
            this.Layers = layers;
            this.Groups = groups;
            this.RenderProperties = renderProperties;
            this.BaseDetail = BaseDetail;
            this.HasLicense = HasLicense;
            this.Bookings = Bookings;
        }

        /// <summary>
        /// Name, Description, Player, ScreenType, ScreenLayout and BaseDetail stay null here.
        /// </summary>
        public ScreenDetailDTO() {
            this.Layers = new List<LayerItemDTO>();
            this.Groups = new List<GroupItemDTO>();
            Bookings = new System.Collections.Generic.List<BookingItemDTO>();
            RenderProperties = new RenderPropertiesDTO();
        }

        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public PlayerItemDTO Player { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public bool Activated { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public ScreenTypeDTO ScreenType { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public ScreenLayoutItemDTO ScreenLayout { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public List<LayerItemDTO> Layers { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public List<GroupItemDTO> Groups { get; set; }

        /// <summary>
        /// Order values 10, 11 and 13 are skipped; serialization uses only their relative order.
        /// </summary>
        [DataMember(Order = 12, IsRequired = false)]
        public bool HasLicense { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order =15, IsRequired =false)]
        public List<BookingItemDTO> Bookings { get; set; }

        /// <summary>
        /// RenderProperties has the highest Order, so it is written after Bookings, although the
        /// constructor sets it earlier.
        /// </summary>
        [DataMember(Order = 16, IsRequired = false)]
        public RenderPropertiesDTO RenderProperties { get; set; }

    }
}
