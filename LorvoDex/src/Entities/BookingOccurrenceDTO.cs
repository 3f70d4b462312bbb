/*
 * Describes one concrete occurrence of a booking as a WCF data contract: a single start and end
 * window with name, priority, read-only flag, status and creation info. It holds no recurrence
 * rule. Status is kept as an int and decoded with the same BookingDTO.BookingStatus enum that
 * bookings use.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class BookingOccurrenceDTO
    {
        [DataMember(IsRequired = true, Order = 1)]
        public string Name;
        [DataMember(IsRequired = true, Order = 2)]
        public bool IsReaccuring;
        [DataMember(IsRequired = true, Order = 3)]
        public BookingPriority Priority;
        [DataMember(IsRequired = true, Order = 4)]
        public int BookingId;
        [DataMember(IsRequired = true, Order = 5)]
        public DateTime StartTime;
        [DataMember(IsRequired = true, Order = 6)]
        public DateTime EndTime;
        [DataMember(IsRequired = true, Order = 7)]
        public bool ReadOnly;
        [DataMember(IsRequired = false, Order = 8)]
        public string Description;
        /// <summary>
        /// Order jumps from 8 to 27, so Status, NameExtra, CreatedDate and CreatedBy are serialized
        /// after Description in that numbered order. CreatedDate is required even though the fields
        /// around it are optional.
        /// </summary>
        [DataMember(IsRequired = false, Order = 27)]
        public int Status;
        [DataMember(IsRequired = false, Order = 28)]
        public string NameExtra;
        [DataMember(IsRequired = true, Order = 29)]
        public DateTime CreatedDate;
        [DataMember(IsRequired = false, Order = 30)]
        public string CreatedBy;

        /// <summary>
        /// Maps the stored int in the same way as BookingDTO.GetStatus. For example, 8 gives
        /// Disapproved and 9 gives Unknown.
        /// </summary>
        public BookingDTO.BookingStatus GetStatus()
        {
            if (Enum.IsDefined(typeof(BookingDTO.BookingStatus), Status))
            {
                return (BookingDTO.BookingStatus)Status;
            }

            return BookingDTO.BookingStatus.Unknown;
        }

        /// <summary>
        /// There is no parameterless constructor, so code must supply every field here.
        /// DataContractSerializer does not call constructors when it deserializes.
        /// </summary>
        public BookingOccurrenceDTO(string Name, bool IsReaccuring, BookingPriority Priority, int BookingId,
                                DateTime StartTime, DateTime EndTime, bool ReadOnly,
                                string description, int Status, string NameExtra, DateTime CreatedDate, string createdBy)
        {
            this.Name = Name;
            this.IsReaccuring = IsReaccuring;
            this.Priority = Priority;
            this.BookingId = BookingId;
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.ReadOnly = ReadOnly;
            this.Description = description;
            this.Status = Status;
            this.NameExtra = NameExtra;
            this.CreatedDate = CreatedDate;
            this.CreatedBy = createdBy;
        }
    }
}
