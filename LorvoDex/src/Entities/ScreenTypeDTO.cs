/*
 * Describes a screen type: its ID, its name, the maximum number of layers it allows and an
 * optional type code.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ScreenTypeDTO
    {
        [DataMember(Order=0, IsRequired = true)]
        public int Id { get; set; }

        [DataMember(Order = 1, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Only carried here; nothing in this class compares it with a screen's layer count.
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        public int MaxLayerCount { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string TypeCode { get; set; }
       
        public ScreenTypeDTO(int Id)
        {
            this.Id = Id;
        }

        public ScreenTypeDTO(int Id, string Name, int MaxLayerCount, string typeCode)
        {
            this.Id = Id;
            this.Name = Name;
            this.MaxLayerCount = MaxLayerCount;
            this.TypeCode = typeCode;
        }

        public ScreenTypeDTO()
        {
        }
    }
}
