/*
 * Names a player type with its module, type code and license type, the last two optional on
 * deserialization; the three constructors fill no members, only Id, or every member.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class PlayerTypeDTO
    {
        [DataMember(Order = 0, IsRequired = true)]
        public int Id { get; set; }

        [DataMember(Order = 1, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Module { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string TypeCode { get; set; }

        /// <summary>
        /// Kept as a string here, whereas LicenseDTO carries its license type as an int.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public string LicenseType { get; set; }
        
        public PlayerTypeDTO(int Id)
        {
            this.Id = Id;
        }

        public PlayerTypeDTO(int Id, string Name, string Module, string typeCode, string LicenseType)
        {
            this.Id = Id;
            this.Name = Name;
            this.Module = Module;
            this.TypeCode = typeCode;
            this.LicenseType = LicenseType;
        }

        public PlayerTypeDTO()
        {
        }
    }
}
