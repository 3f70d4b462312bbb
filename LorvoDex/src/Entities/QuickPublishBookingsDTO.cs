/*
 * Groups a list of main bookings, one RSS booking and a missing-permission flag for data-contract
 * transfer.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class QuickPublishBookingsDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public List<BookingDTO> MainBookings { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public BookingDTO RssBooking { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public bool MissingPermission { get; set; }

        public QuickPublishBookingsDTO()
        {
            // Starts with an empty list so code can add to it without a null check.
            // DataContractSerializer does not run this constructor, so a deserialized instance
            // takes the list as sent.
            MainBookings = new List<BookingDTO>();
        }

        public QuickPublishBookingsDTO(List<BookingDTO> MainBookings, BookingDTO RssBooking, bool MissingPermission)
        {
            this.MainBookings = MainBookings;
            this.RssBooking = RssBooking;
            this.MissingPermission = MissingPermission;
        }
    }
}
