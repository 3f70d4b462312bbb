using System.Runtime.Serialization;
using System.Collections.Generic;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// A class to contain template configuration
    /// </summary>
    [DataContract]
    public class ScreenLayoutDetailDTO:IDetailDTO
    {
        /// <summary>
        /// The ID of this object in the database
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        /// <summary>
        /// The Name of this template (must be unique)
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Whether or not this template is the default
        /// </summary>
        [DataMember(Order = 3, IsRequired = true)]
        public bool IsDefault { get; set; }

        /// <summary>
        /// The screen type of this template
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public ScreenTypeDTO ScreenType { get; set; }

        /// <summary>
        /// A description for this template
        /// </summary>
        [DataMember(Order = 5, IsRequired = true)]
        public string Description { get; set; }

        /// <summary>
        /// A list of layers linked to this template
        /// </summary>
        [DataMember(Order = 6, IsRequired = false)]
        public List<ScreenLayoutLayerDTO> ScreenLayoutLayers { get; set; }

        /// <summary>
        /// A list of screens linked to this template
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public List<ScreenItemDTO> Screens { get; set; }

        /// <summary>
        /// RenderProperties of this template
        /// </summary>
        [DataMember(Order = 11, IsRequired = false)]
        public RenderPropertiesDTO RenderProperties { get; set; }

        /// <summary>
        /// A list of Groups
        /// </summary>
        [DataMember(Order = 12, IsRequired = false)]
        public List<GroupItemDTO> Groups { get; set; }
        
        [DataMember(Order = 14, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public bool IsHidden { get; set; }

        [DataMember(Order = 16, IsRequired = false)]
        public MediaItemDTO ExampleImage { get; set; }

        public ScreenLayoutDetailDTO()
        {
            Groups = new List<GroupItemDTO>();
            Screens = new List<ScreenItemDTO>();
            RenderProperties = new RenderPropertiesDTO();
            IsDefault = false;
            ScreenLayoutLayers = new List<ScreenLayoutLayerDTO>();
            Screens = new List<ScreenItemDTO>();
            BaseDetail = new BaseDetailDTO();
            Description = "";
            Name = "";
        }

        public ScreenLayoutDetailDTO(int id, string name, bool isDefault, string description, ScreenTypeDTO screenType, List<ScreenLayoutLayerDTO> TemplateLayers, List<ScreenItemDTO> screens, RenderPropertiesDTO RenderProperties, BaseDetailDTO BaseDetail, bool isHidden, MediaItemDTO exampleImage)
        {
            this.ID = id;
            this.Name = name;
            this.IsDefault = isDefault;
            this.Description = description;
            this.ScreenType = screenType;
            this.ScreenLayoutLayers = TemplateLayers;
            this.Screens = screens;
            this.RenderProperties = RenderProperties;
            this.Groups = new List<GroupItemDTO>();
            this.BaseDetail = BaseDetail;
            this.IsHidden = isHidden;
            this.ExampleImage = exampleImage;
        }
    }
}
