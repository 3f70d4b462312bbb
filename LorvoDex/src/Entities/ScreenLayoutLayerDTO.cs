/*
 * Places one layer on a screen layout, with render properties, an optional profile, a trigger and
 * trigger action, the layout it belongs to and a default layer; ID, Layer, RenderProperties,
 * ScreenLayout and DefaultLayer must be present on deserialization.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract()]
    public class ScreenLayoutLayerDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public LayerItemDTO Layer { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public RenderPropertiesDTO RenderProperties { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public LayerProfileDTO LayerProfile { get; set; }

        /// <summary>
        /// Carries the whole trigger item, where ScreenLayerDTO holds only a trigger id.
        /// </summary>
        [DataMember(Order = 5, IsRequired = false)]
        public TriggerItemDTO Trigger { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public TriggerActions TriggerAction { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public ScreenLayoutItemDTO ScreenLayout { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public LayerItemDTO DefaultLayer { get; set; }

        public ScreenLayoutLayerDTO()
        {

        }

        /// <summary>
        /// Copies each argument as given, with no null checks, and stores the lowercase
        /// defaultLayer parameter in DefaultLayer.
        /// </summary>
        public ScreenLayoutLayerDTO(int id, LayerItemDTO Layer, RenderPropertiesDTO RenderProperties, LayerProfileDTO LayerProfile, TriggerItemDTO Trigger,
            TriggerActions TriggerAction, ScreenLayoutItemDTO ScreenLayout, LayerItemDTO defaultLayer)
        {
            this.ID = id;
            this.Layer = Layer;
            this.RenderProperties = RenderProperties;
            this.LayerProfile = LayerProfile;
            this.Trigger = Trigger;
            this.TriggerAction = TriggerAction;
            this.ScreenLayout = ScreenLayout;
            this.DefaultLayer = defaultLayer;
        }
    }
}
