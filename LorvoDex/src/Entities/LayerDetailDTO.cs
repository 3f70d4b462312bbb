/*
 * Describes one layer for serialization, with its access groups, screen layouts, render
 * properties, profile, trigger, media item and bookings. The parameterless constructor starts the
 * access list, layout list and bookings as empty lists and RenderProperties as a new object,
 * leaving the other references null. The full constructor stores its arguments as given. Groups is
 * a second name for the same access list.
 */
using LorvoDex.Interfaces;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities {
    [DataContract]
    public class LayerDetailDTO : IDetailDTO {

        /// <summary>
        /// The templates argument becomes ScreenLayouts. Lists and objects are kept by reference,
        /// not copied.
        /// </summary>
        public LayerDetailDTO(int id, string name, bool isGlobal, List<GroupItemDTO> layerAccess, List<ScreenLayoutItemDTO> templates, string Description, bool IsPublicFeed, RenderPropertiesDTO RenderProperties, LayerProfileDTO LayerProfile, TriggerItemDTO Trigger, TriggerActions TriggerAction, MediaItemDTO MediaItem, List<BookingItemDTO> Bookings, BaseDetailDTO BaseDetail) {
            this.ID = id;
            this.Name = name;
            this.IsGlobal = isGlobal;
            this.LayerAccess = layerAccess;
            this.ScreenLayouts = templates;
            this.Description = Description;
            this.IsPublicFeed = IsPublicFeed;
            this.RenderProperties = RenderProperties;
            this.LayerProfile = LayerProfile;
            this.Trigger = Trigger;
            this.TriggerAction = TriggerAction;
            this.BaseDetail = BaseDetail;
            this.MediaItem = MediaItem;
            this.Bookings = Bookings;
        }

        public LayerDetailDTO() {
            this.LayerAccess = new List<GroupItemDTO>();
            this.ScreenLayouts = new List<ScreenLayoutItemDTO>();
            this.RenderProperties = new RenderPropertiesDTO();
            this.Bookings = new List<BookingItemDTO>();
        }

        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Unlike the other flags here, IsGlobal is required, so a message without it fails to
        /// read.
        /// </summary>
        [DataMember(Order = 3, IsRequired = true)]
        public bool IsGlobal { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public List<GroupItemDTO> LayerAccess { get; set; }
        /// <summary>
        /// Groups has no DataMember attribute, so it is never written on its own. Reading or
        /// assigning it reads or replaces LayerAccess itself; for example, setting Groups to a new
        /// list makes that list LayerAccess.
        /// </summary>
        public List<GroupItemDTO> Groups {
            get { return LayerAccess; }
            set { LayerAccess = value; }
        }

        /// <summary>
        /// Order values skip numbers (5, 7, 9). The serializer uses only their relative order, so a
        /// gap can take a member that must sit between existing ones.
        /// </summary>
        [DataMember(Order = 5, IsRequired = false)]
        public List<ScreenLayoutItemDTO> ScreenLayouts { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public bool IsPublicFeed { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public RenderPropertiesDTO RenderProperties { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public LayerProfileDTO LayerProfile { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public TriggerItemDTO Trigger { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public TriggerActions TriggerAction { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public MediaItemDTO MediaItem { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order =16, IsRequired =false)]
        public List<BookingItemDTO> Bookings { get; set; }

    }

}
