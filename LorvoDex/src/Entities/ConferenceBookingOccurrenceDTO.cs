/*
 * Describes one occurrence of a conference booking as public serialized fields: name, ID, and
 * start and end times, which are required, plus an optional description and image ID.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ConferenceBookingOccurrenceDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public String Name;

        [DataMember(Order = 2, IsRequired = true)]
        public Int32 Id;

        [DataMember(Order = 3, IsRequired = true)]
        public DateTime StartTime;

        [DataMember(Order = 4, IsRequired = true)]
        public DateTime EndTime;

        [DataMember(Order = 5, IsRequired = false)]
        public String Description;

        [DataMember(Order = 6, IsRequired = false)]
        public int ImageId;

        /// <summary>
        /// The only constructor, so code must supply all six values. DataContractSerializer does
        /// not run constructors, so deserialization still works without a parameterless one. The
        /// parameters share the field names, hence the this. qualifiers.
        /// </summary>
        public ConferenceBookingOccurrenceDTO(int Id, string Name, string Description, DateTime StartTime,
                                              DateTime EndTime, int ImageId)
        {
            this.Name = Name;
            this.Id = Id;
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.Description = Description;
            this.ImageId = ImageId;
        }
    }
}
