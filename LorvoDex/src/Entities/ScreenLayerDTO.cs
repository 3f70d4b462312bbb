/*
 * Places one layer on a screen together with its render properties, optional layer profile, a
 * trigger id and action, and a default layer, and formats itself as multi-line text.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract()]
    public class ScreenLayerDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public LayerItemDTO Layer { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public RenderPropertiesDTO RenderProperties { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public LayerProfileDTO LayerProfile { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public int TriggerId { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public TriggerActions TriggerAction { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public LayerItemDTO DefualtLayer { get; set; }

        public ScreenLayerDTO()
        {

        }

        public ScreenLayerDTO(int id, LayerItemDTO Layer, RenderPropertiesDTO RenderProperties, LayerProfileDTO LayerProfile, int TriggerId, TriggerActions TriggerAction, LayerItemDTO defaultLayer)
        {
            this.ID = id;
            this.Layer = Layer;
            this.RenderProperties = RenderProperties;
            this.LayerProfile = LayerProfile;
            this.TriggerId = TriggerId;
            this.TriggerAction = TriggerAction;
            this.DefualtLayer = defaultLayer;
        }

        public override string ToString()
        {
            // Builds the text piece by piece: for ID 5 and a layer named Main it starts
            // "Screenlayer 5", then " - Layer: Main" on the next line.
            string returnValue = "Screenlayer " + this.ID + Environment.NewLine;
            // Layer.Name is dereferenced directly, so a null Layer throws NullReferenceException
            // here.
            returnValue += " - Layer: " + this.Layer.Name + Environment.NewLine;
            // RenderProperties and LayerProfile supply their own ToString text; a null one adds an
            // empty string, and no line break follows either.
            returnValue += " - " + this.RenderProperties;
            returnValue += " - " + this.LayerProfile;

            return returnValue;
        }
    }
}
