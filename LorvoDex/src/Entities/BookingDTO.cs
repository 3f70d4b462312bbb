/*
 * Carries one booking across the WCF boundary: a named, prioritized time window on layers, with
 * optional recurrence, media bookings, audit fields and an optional video effect. Members are
 * serialized in their Order numbers, which jump from 9 to 17. Members marked IsRequired must be
 * present when an instance is deserialized. The integer Status is turned into the nested
 * BookingStatus enum only through GetStatus. The full constructor turns time-of-day spans into
 * today's date and parses an effect XML string into BookingEffectSettingsDTO. ToString walks the
 * layer and media-booking lists to build a multi-line dump.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class BookingDTO : IDetailDTO
    {
        [DataMember(IsRequired = true, Order = 1)]
        public string Name { get; set; }
        [DataMember(IsRequired = true, Order = 2)]
        public int SelectedLayerId = 0;
        [DataMember(IsRequired = true, Order = 3)]
        public BookingPriority Priority;
        [DataMember(IsRequired = true, Order = 4)]
        public int BookingId;
        [DataMember(IsRequired = true, Order = 5)]
        public DateTime StartTime;
        [DataMember(IsRequired = true, Order = 6)]
        public DateTime EndTime;
        [DataMember(IsRequired = true, Order = 7)]
        public BookingInterval RecurranceInterval;
        /// <summary>
        /// Both constructors store only a time of day here, placed on the current date with Kind
        /// Utc. The date part of this value does not carry the booking's days.
        /// </summary>
        [DataMember(IsRequired = true, Order = 8)]
        public DateTime RecurringStartTime;
        [DataMember(IsRequired = true, Order = 9)]
        public DateTime RecurringEndTime;

        [DataMember(IsRequired = true, Order = 17)]
        public List<int> Layers;
        [DataMember(IsRequired = true, Order = 18)]
        public List<int> GlobalLayers;
        [DataMember(IsRequired = true, Order = 19)]
        public List<MediaBookingDTO> MediaBookings;
        [DataMember(IsRequired = true, Order = 20)]
        public bool IsPermanent;
        [DataMember(IsRequired = true, Order = 21)]
        public bool ReadOnly;

        [DataMember(IsRequired = false, Order = 22)]
        public string CreatedBy;
        [DataMember(IsRequired = false, Order = 23)]
        public DateTime CreatedDate;
        [DataMember(IsRequired = false, Order = 24)]
        public string ModifiedBy;
        [DataMember(IsRequired = false, Order = 25)]
        public DateTime ModifiedDate;

        [DataMember(IsRequired = false, Order = 26)]
        public string Description;
        /// <summary>
        /// Kept as a raw int so that values outside BookingStatus still deserialize. Read it
        /// through GetStatus to get a named status.
        /// </summary>
        [DataMember(IsRequired = false, Order = 27)]
        public int Status;
        [DataMember(IsRequired = false, Order = 28)]
        public bool IsQuickPublish;
        [DataMember(IsRequired = false, Order = 29)]
        public string CronLimit;
        [DataMember(IsRequired = false, Order = 30)]
        public int RepeatCount;
        [DataMember(IsRequired = false, Order = 31)]
        public TimeSpan Duration;
        [DataMember(IsRequired = false, Order = 32)]
        public int ScreenView;
        [DataMember(IsRequired = false, Order = 33)]
        public string FrequencyList;
        [DataMember(IsRequired = false, Order = 34)]
        public BaseDetailDTO BaseDetail { get; set; }
        [DataMember(IsRequired = false, Order = 35)]
        public string ExtraViewInfo;
        [DataMember(IsRequired = false, Order = 36)]
        public List<RevisionItemDTO> Revisions;
        [DataMember(IsRequired = false, Order = 37)]
        public bool IsFavorite;
        
        /// <summary>
        /// This stays null unless a constructor is given effect XML or a caller assigns it.
        /// </summary>
        [DataMember(IsRequired = false, Order = 38)]
        public BookingEffectSettingsDTO BookingEffect;
        [DataMember(IsRequired = false, Order = 39)]
        public MediaItemDTO BookingEffectMediaItem;
        
        public enum BookingInterval { None = 0, Hourly = 1, Daily = 2, Weekly = 3, Monthly = 4, Cron = 5 };
        /// <summary>
        /// Only Published is numbered explicitly; the rest count up from it. Inactive is 1, Draft
        /// 2, WaitingForApproval 3 and so on up to Disapproved 8.
        /// </summary>
        public enum BookingStatus { Published=0, Inactive, Draft, WaitingForApproval, InMediaLibrary, InTrash, Unknown, Template, Disapproved }
        
        /// <summary>
        /// Exposes BookingId under the ID name. Reading or writing either one touches the same
        /// field.
        /// </summary>
        public int ID { get { return BookingId; } set { BookingId = value; } }

        /// <summary>
        /// Enum.IsDefined on the boxed int checks for a declared value, so this method never throws
        /// for out-of-range input. For example, Status 3 gives WaitingForApproval and Status 42
        /// gives Unknown.
        /// </summary>
        public BookingStatus GetStatus()
        {
            if (Enum.IsDefined(typeof(BookingStatus), Status))
            {
                return (BookingStatus)Status;
            }

            return BookingStatus.Unknown;
        }

        /// <summary>
        /// Starts with empty lists so that ToString's loops can run on an instance built in code
        /// before anything is added.
        /// </summary>
        public BookingDTO()
        {
            MediaBookings = new List<MediaBookingDTO>();
            GlobalLayers = new List<int>();
            Layers = new List<int>();
        }

        /// <summary>
        /// List arguments are stored as the same references, so later changes to the caller's lists
        /// show up in this booking.
        /// </summary>
        public BookingDTO(string Name, int SelectedLayerId, BookingPriority Priority, int BookingId, DateTime StartTime, DateTime EndTime, BookingInterval Interval, TimeSpan RecurringStartTime, TimeSpan RecurringEndTime, List<int> Layers, List<int> GlobalLayers, List<MediaBookingDTO> MediaBookings, bool ReadOnly, string CreatedBy, DateTime CreatedDate, string ModifiedBy, DateTime ModifiedDate, string description, int Status, bool IsQuickPublish, string cronLimit, int repeatCount, TimeSpan duration, int ScreenView, string FrequencyList, BaseDetailDTO BaseDetail, string ExtraViewInfo, List<RevisionItemDTO> Revisions, string bookingEffect, MediaItemDTO bookingEffectMediaItem)
        {
            this.SelectedLayerId = SelectedLayerId;
            this.Name = Name;
            this.Priority = Priority;
            this.BookingId = BookingId;
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.RecurranceInterval = Interval;
            // TimeSpan.Hours, Minutes and Seconds are components, so days and milliseconds are
            // dropped. For example, a span of 1.02:30:15 becomes today at 02:30:15 with Kind Utc.
            // The date comes from one read of the local clock.
            DateTime now = DateTime.Now;
            this.RecurringStartTime = new DateTime(now.Year, now.Month, now.Day, RecurringStartTime.Hours, RecurringStartTime.Minutes, RecurringStartTime.Seconds, DateTimeKind.Utc);
            this.RecurringEndTime = new DateTime(now.Year, now.Month, now.Day, RecurringEndTime.Hours, RecurringEndTime.Minutes, RecurringEndTime.Seconds, DateTimeKind.Utc);
            this.Layers = Layers;
            this.GlobalLayers = GlobalLayers;
            this.MediaBookings = MediaBookings;
            this.ReadOnly = ReadOnly;
            this.CreatedBy = CreatedBy;
            this.CreatedDate = CreatedDate;
            this.IsQuickPublish = IsQuickPublish;
            this.ModifiedBy = ModifiedBy;
            this.ModifiedDate = ModifiedDate;
            this.Description = description;
            this.Status = Status;
            this.CronLimit = cronLimit;
            this.RepeatCount = repeatCount;
            this.Duration = duration;
            this.ScreenView = ScreenView;
            this.FrequencyList = FrequencyList;
            this.BaseDetail = BaseDetail;
            this.ExtraViewInfo = ExtraViewInfo;
            this.Revisions = Revisions;
            // A null string leaves BookingEffect null. An empty string creates settings with no
            // entries, because ParseXml ignores empty input.
            if (bookingEffect != null)
            {
                BookingEffect = new BookingEffectSettingsDTO();
                BookingEffect.ParseXml(bookingEffect);
            }
            BookingEffectMediaItem = bookingEffectMediaItem;
        }

        /// <summary>
        /// Shorter constructor that leaves the audit fields, Description, ScreenView,
        /// FrequencyList, BaseDetail, Revisions and the effect members at their defaults: null, 0
        /// or DateTime.MinValue.
        /// </summary>
        public BookingDTO(string Name, int SelectedLayerId, BookingPriority Priority, int BookingId, DateTime StartTime, DateTime EndTime, BookingInterval Interval, TimeSpan RecurringStartTime, TimeSpan RecurringEndTime, List<int> Layers, List<int> GlobalLayers, List<MediaBookingDTO> MediaBookings, bool ReadOnly, int Status, bool IsQuickPublish, string cronLimit, int repeatCount, TimeSpan duration)
        {
            this.SelectedLayerId = SelectedLayerId;
            this.Name = Name;
            this.Priority = Priority;
            this.BookingId = BookingId;
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.RecurranceInterval = Interval;
            DateTime now = DateTime.Now;
            this.RecurringStartTime = new DateTime(now.Year, now.Month, now.Day, RecurringStartTime.Hours, RecurringStartTime.Minutes, RecurringStartTime.Seconds, DateTimeKind.Utc);
            this.RecurringEndTime = new DateTime(now.Year, now.Month, now.Day, RecurringEndTime.Hours, RecurringEndTime.Minutes, RecurringEndTime.Seconds, DateTimeKind.Utc);
            this.Layers = Layers;
            this.GlobalLayers = GlobalLayers;
            this.MediaBookings = MediaBookings;
            this.ReadOnly = ReadOnly;
            this.Status = Status;
            this.IsQuickPublish = IsQuickPublish;
            this.CronLimit = cronLimit;
            this.RepeatCount = repeatCount;
            this.Duration = duration;
        }

        /// <summary>
        /// Concatenates one line per field. The foreach loops throw NullReferenceException if
        /// Layers, GlobalLayers or MediaBookings is null.
        /// </summary>
        public override string ToString()
        {
            string tmp = "Booking " + BookingId + System.Environment.NewLine;
            tmp += "- Name: " + Name + System.Environment.NewLine;
            tmp += "- Priority: " + Priority + System.Environment.NewLine;
            tmp += "- IsQuickPublish: " + IsQuickPublish + System.Environment.NewLine;
            tmp += "- ReadOnly: " + ReadOnly + System.Environment.NewLine;
            // Uses GetStatus so that the status prints as a name, with Unknown for any undefined
            // number.
            tmp += "- Status: " + GetStatus() + System.Environment.NewLine;
            tmp += "- StartTime: " + StartTime + System.Environment.NewLine;
            tmp += "- EndTime: " + EndTime + System.Environment.NewLine;
            tmp += "- RecurranceInterval: " + RecurranceInterval + System.Environment.NewLine;
            tmp += "- RecurringStartTime: " + RecurringStartTime + System.Environment.NewLine;
            tmp += "- RecurringEndTime: " + RecurringEndTime + System.Environment.NewLine;
            tmp += "- CronLimit: " + CronLimit + System.Environment.NewLine;
            tmp += "- Duration: " + Duration + System.Environment.NewLine;
            tmp += "- RepeatCount: " + RepeatCount + System.Environment.NewLine;

            tmp += "- Layers: " + System.Environment.NewLine;
            foreach (int key in Layers)
            {
                tmp += "-- layer[id]: " + key + System.Environment.NewLine;
            }

            tmp += "- Global Layers: " + System.Environment.NewLine;
            foreach (int key in GlobalLayers)
            {
                tmp += "-- layer[id]: " + key + System.Environment.NewLine;
            }

            tmp += "- SelectedLayer[id]: " + SelectedLayerId + System.Environment.NewLine;

            tmp += "- Media Bookings: " + System.Environment.NewLine;
            foreach (MediaBookingDTO mb in MediaBookings)
            {
                tmp += mb.ToString();
            }

            return tmp;
        }
    }
}
