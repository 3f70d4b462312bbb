using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Class for retrieving and setting screen layouts
    /// </summary>
    [DataContract]
    public class ScreenLayoutItemDTO
    {
        /// <summary>
        /// The unique ID of this template in the database
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        /// <summary>
        /// The humanly readable name of this template (must be unique)
        /// </summary>
        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        /// <summary>
        /// Whether this template is the default template for its screen type
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public bool IsDefault { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public ScreenTypeDTO ScreenType { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public int ExampleImageId { get; set; }

        /// <summary>
        /// ScreenLayoutItemDTO
        /// </summary>
        public ScreenLayoutItemDTO() { }

        /// <summary>
        /// ScreenLayoutItemDTO
        /// </summary>
        /// <param name="id"></param>
        public ScreenLayoutItemDTO(int id)
        {
            this.ID = id;
        }

        /// <summary>
        /// ScreenLayoutItemDTO
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="isDefault"></param>
        /// <param name="screenType"></param>
        /// <param name="BaseItem"></param>
        /// <param name="exampleImageId"></param>
        public ScreenLayoutItemDTO(int id, string name, bool isDefault, ScreenTypeDTO screenType, BaseItemDTO BaseItem, int exampleImageId)
        {
            this.ID = id;
            this.Name = name;
            this.IsDefault = isDefault;
            this.ScreenType = screenType;
            this.BaseItem = BaseItem;
            this.ExampleImageId = exampleImageId;
        }
    }
}
