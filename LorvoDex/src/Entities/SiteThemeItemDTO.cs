/*
 * Short form of a site theme for lists: a required ID and name with an optional BaseItem, and no
 * logo or settings.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class SiteThemeItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public SiteThemeItemDTO() { }
        public SiteThemeItemDTO(int id) { ID = id; }
        public SiteThemeItemDTO(int id, string name, BaseItemDTO baseItem) { ID = id; Name = name; BaseItem = baseItem; }
    }
}
