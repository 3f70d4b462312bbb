/*
 * Summary form of a dashboard that pairs ID, name and Data with a BaseItemDTO instead of the
 * detail block and has no profile list. All four members are required, so objects built with the
 * shorter constructors still write their unset members out as null or zero.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class DashboardItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Data { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public BaseItemDTO BaseItem { get; set; }

        public DashboardItemDTO() { }
        public DashboardItemDTO(int id) { ID = id; }
        public DashboardItemDTO(int id, string name) { ID = id; Name = name; }
        public DashboardItemDTO(int id, string name, string data, BaseItemDTO baseItem) { ID = id; Name = name; Data = data; BaseItem = baseItem; }
    }
}
