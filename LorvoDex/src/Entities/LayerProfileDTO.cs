/*
 * Describes a layer profile and its media types. The profile type travels as a plain int, and
 * GetProfileType maps it back to LayerProfileTypes with a fallback for values that have no
 * matching member.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;


namespace LorvoDex.Entities
{
    [DataContract]
    public class LayerProfileDTO
    {

        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Raw numeric value of a LayerProfileTypes member. Read it through GetProfileType rather
        /// than casting, so unknown numbers are handled.
        /// </summary>
        [DataMember(Order = 3, IsRequired = true)]
        public int ProfileType { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public List<MediaTypeDTO> MediaTypes { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public bool IsMaster { get; set; }

        //Zusammenfassung:
        //    Retrieves the enum of the profile type
        public LayerProfileTypes GetProfileType()
        {
            // An int that matches no declared member, for example 999 if no member has that value,
            // yields Unknown rather than a cast to an undeclared enum value.
            if( Enum.IsDefined(typeof(LayerProfileTypes), this.ProfileType))
            {
                return (LayerProfileTypes)this.ProfileType;
            }
            return LayerProfileTypes.Unknown;
        }

        public LayerProfileDTO() { }

        public LayerProfileDTO(int id)
        {
            ID = id;
        }

        public LayerProfileDTO(int id, string name, LayerProfileTypes ProfileType, List<MediaTypeDTO> MediaTypes, bool IsMaster)
        {
            ID = id;
            Name = name;
            // Stores the member's int value, so GetProfileType returns the same member on the way
            // back.
            this.ProfileType = (int)ProfileType;
            this.MediaTypes = MediaTypes;
            this.IsMaster = IsMaster;

        }

    }

}
