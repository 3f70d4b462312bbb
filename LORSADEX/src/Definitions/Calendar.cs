/*
 * Describes a recurring schedule for a show: a date range, an interval type, one flag per weekday,
 * a start time, a limit string and a duration. It is a plain data holder with no logic: every
 * property reads or writes its backing value unchanged and is marked PrintToDebug. Binary
 * serialization keeps every field, while XML serialization leaves out duration.
 */
namespace LORSADEX.Definitions
{
    using System;

    
    using System.Xml.Serialization;

    using Definitions.Debug;
    using LorvoDex.Entities;

    [Serializable]
    public class Calendar : ICalendar
    {
        /// <summary>
        /// Values for intervaltype; that property is a plain int and its setter accepts any number,
        /// not only these three.
        /// </summary>
        public const int NONE = 0;
        public const int DAILY = 2;
        public const int WEEKLY = 3;

        /// <summary>
        /// Backing fields; each property below reads and writes exactly one of them, with no
        /// validation.
        /// </summary>
        private int m_shw_id;
        
        private DateTime m_datestart;
        
        private DateTime m_dateend;
        
        private int m_intervaltype;
        /// <summary>
        /// The weekday flags are independent, so any combination can be set, including none at all.
        /// </summary>
        private bool m_monday;
        private bool m_tuesday;
        private bool m_wednesday;
        private bool m_thursday;
        private bool m_friday;
        private bool m_saturday;
        private bool m_sunday;
        /// <summary>
        /// A full DateTime rather than a TimeSpan, so besides the time of day it also carries a
        /// date part.
        /// </summary>
        private DateTime m_timestart;
        private TimeSpan m_duration;

        public Calendar()
        {
        }
        #region Properties

        [PrintToDebug]
        public int show_id
        {
            get
            {
                return (this.m_shw_id);
            }
            set
            {
                this.m_shw_id = value;
            }
        }
        
        [PrintToDebug]
        public DateTime datestart
        {
            get
            {
                return (this.m_datestart);
            }
            set
            {
                this.m_datestart = value;
            }
        }
                
        [PrintToDebug]
        public DateTime dateend
        {
            get
            {
                return (this.m_dateend);
            }
            set
            {
                this.m_dateend = value;
            }
        }

        [PrintToDebug]
        public int intervaltype
        {
            get
            {
                return (this.m_intervaltype);
            }
            set
            {
                this.m_intervaltype = value;
            }
        }

        [PrintToDebug]
        public bool monday
        {
            get
            {
                return (this.m_monday);
            }
            set
            {
                this.m_monday = value;
            }
        }

        [PrintToDebug]
        public bool tuesday
        {
            get
            {
                return (this.m_tuesday);
            }
            set
            {
                this.m_tuesday = value;
            }
        }

        [PrintToDebug]
        public bool wednesday
        {
            get
            {
                return (this.m_wednesday);
            }
            set
            {
                this.m_wednesday = value;
            }
        }

        [PrintToDebug]
        public bool thursday
        {
            get
            {
                return (this.m_thursday);
            }
            set
            {
                this.m_thursday = value;
            }
        }

        [PrintToDebug]
        public bool friday
        {
            get
            {
                return (this.m_friday);
            }
            set
            {
                this.m_friday = value;
            }
        }

        [PrintToDebug]
        public bool saturday
        {
            get
            {
                return (this.m_saturday);
            }
            set
            {
                this.m_saturday = value;
            }
        }

        [PrintToDebug]
        public bool sunday
        {
            get
            {
                return (this.m_sunday);
            }
            set
            {
                this.m_sunday = value;
            }
        }

        [PrintToDebug]
        public DateTime timestart
        {
            get
            {
                return (this.m_timestart);
            }
            set
            {
                this.m_timestart = value;
            }
        }

        /// <summary>
        /// Free-form string, stored exactly as given with no parsing.
        /// </summary>
        [PrintToDebug]
        public string CronLimit { get; set; }

        /// <summary>
        /// XmlSerializer skips this property, so a Calendar read back from XML has a zero duration
        /// until it is set again.
        /// </summary>
        [XmlIgnore()]
        [PrintToDebug]
        public TimeSpan duration
        {
            get
            {
                return (this.m_duration);
            }
            set
            {
                this.m_duration = value;
            }
        }
        #endregion
    
    }
}
