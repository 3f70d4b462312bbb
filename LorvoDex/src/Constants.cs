/*
 * Holds fixed names, version strings, booking tag strings and thumbnail dimensions shared across
 * the server and player code, plus two DateTime bounds. The private constructor means it is only
 * used through its static members.
 */
using System;

namespace LorvoDex
{
    public class Constants
    {
        public const string ServerServiceName = "Valvavel Server 9";
        public const string ServerName = "Valvavel Server 9";
        public const string ConfigName = "ValvavelServer";

        public const string ServerVersion = "9.9.59.*";
        public const string ServerFileVersion = "9.9.59";
        public const string DatabaseVersion = "9.9.6";
        public const string PlayerVersion = "9.9.37.*";
        public const string PlayerFileVersion = "9.9.37";

        public const string VideoInputTag = "[VIDEO_INPUT]";
        public const string QuickPublishPrimaryBookingInstanceTag = "QuickPublishPrimaryBookingInstance";
        public const string QuickPublishRssBookingInstanceTag = "QuickPublishRssBookingInstance";
        public const string LayoutBookingTag = "LayoutBooking";
        public const string NoHistoryBookingTag = "NoHistory";
        public const string TagDelimiter = ",";

        //Constants
        public const int ThumbnailWidth = 350;
        public const int ThumbnailHeight = 197;

        //Prevent Instantiation
        private Constants() { }

        /// <summary>
        /// These bounds are static readonly rather than const because a DateTime cannot be a C#
        /// constant. They are set once, when the class is first used.
        /// </summary>
        public static readonly DateTime MinDateTime = new DateTime(1754, 1, 1);
        public static readonly DateTime MaxDateTime = new DateTime(2512, 1, 1);
    }
}
