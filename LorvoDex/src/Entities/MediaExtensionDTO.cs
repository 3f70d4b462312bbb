/*
 * Pairs a display name with a file extension accepted for a media type; MediaTypeDTO holds a list
 * of these, and both members are required in the contract.
 */
using System.Runtime.Serialization;

using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// An accepted extension of a media type
    /// </summary>
    [DataContract]
    public class MediaExtensionDTO
    {
        [DataMember(IsRequired = true, Order = 1)]
        public string Name
        {
            get; set;
        }
        [DataMember(IsRequired = true, Order = 2)]
        public string Extension
        {
            get; set;
        }

        public MediaExtensionDTO(string Name, string Extension)
        {
            this.Name = Name;
            this.Extension = Extension;
        }
    }
}
