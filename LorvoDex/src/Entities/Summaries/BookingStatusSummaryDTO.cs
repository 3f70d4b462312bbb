using System.Runtime.Serialization;

namespace LorvoDex.Entities.Summaries
{
    [DataContract]
    public class BookingStatusSummaryDTO
    {
        //Zusammenfassung:
        //     Number of published bookings.
        [DataMember(Order = 1, IsRequired = true)]
        public int PublishedBookingCount;

        //Zusammenfassung:
        //     Number of bookings in trash.
        [DataMember(Order = 1, IsRequired = true)]
        public int InTrashBookingCount;

        //Zusammenfassung:
        //     Number of bookings which are inactive.
        [DataMember(Order = 1, IsRequired = true)]
        public int InactiveBookingCount;

        //Zusammenfassung:
        //     Number of bookings which wait for approval.
        [DataMember(Order = 1, IsRequired = true)]
        public int WaitingForApprovalBookingCount;

        //Zusammenfassung:
        //     Number of disapproved bookings.
        [DataMember(Order = 1, IsRequired = true)]
        public int DisapprovedBookingCount;



        public BookingStatusSummaryDTO() { }

        public BookingStatusSummaryDTO(int PublishedBookingCount, int InTrashBookingCount, int InactiveBookingCount, int WaitingForApprovalBookingCount, int DisapprovedBookingCount)
        {

            this.PublishedBookingCount = PublishedBookingCount;
            this.InTrashBookingCount = InTrashBookingCount;
            this.InactiveBookingCount = InactiveBookingCount;
            this.WaitingForApprovalBookingCount = WaitingForApprovalBookingCount;
            this.DisapprovedBookingCount = DisapprovedBookingCount;

        }
    }
}
