/*
 * Adds a merge-type option to the shared media-booking settings, stored as the enum constant's
 * name.
 */
using System;

namespace LorvoDex.Entities
{
    public class ChannelMediaBookingElementSettingsDTO : MediaBookingElementSettingsDTO
    {
        public MergeType MergeType
        {
            get
            {
                // Enum.IsDefined on a string matches constant names only, so a stored "Standard"
                // parses, but a numeric string such as "1" falls through to Standard.
                if (Enum.IsDefined(typeof (MergeType), GetValue("MergeType")))
                {
                    return (MergeType) Enum.Parse(typeof (MergeType), GetValue("MergeType"));
                }
                return Entities.MergeType.Standard;
            }
            set { SetValueIfNotDefault("MergeType", value.ToString(), Entities.MergeType.Standard.ToString()); }
        }

        public ChannelMediaBookingElementSettingsDTO()
        {
        }

        public ChannelMediaBookingElementSettingsDTO(TimeSpan Duration)
            : base(Duration)
        {
        }
    }
}
