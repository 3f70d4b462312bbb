/*
 * Sends a screen layout's detail together with its layer/media pairs and a layout-layer flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorvoDex.Entities.Combined
{
    [DataContract]
    public class ScreenLayoutDetailWithLayerContentDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public ScreenLayoutDetailDTO ScreenLayout { get; set; }

        /// <summary>
        /// A private field, but still serialized because DataContractSerializer honours DataMember
        /// on non-public members; from outside the class only the constructor sets it.
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        private List<LayoutContentDTO> LayoutContent;

        /// <summary>
        /// Shares Order 2 with LayoutContent; within the same Order the serializer sorts by name,
        /// so HasLayoutLayer is written first.
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        public bool HasLayoutLayer { get; set; }
        

        public ScreenLayoutDetailWithLayerContentDTO()
        {
        }

        public ScreenLayoutDetailWithLayerContentDTO(ScreenLayoutDetailDTO screenLayout, bool hasLayoutLayer, List<LayoutContentDTO> layoutContent)
        {
            ScreenLayout = screenLayout;
            HasLayoutLayer = hasLayoutLayer;
            LayoutContent = layoutContent;
        }
    }
}
