/*
 * Typed video effect settings kept as BaseSettings entries. Each property reads or writes a string
 * under the empty category and converts it, falling back to a default. Subclasses pick an effect
 * by writing BookingEffect in their constructor. The KnownType attributes let a WCF member
 * declared as this base type carry any subclass. Fade adds loop and transition-time settings,
 * which the pan variants inherit.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using LorvoDex.Entities.Booking.Settings;

namespace LorvoDex.Entities
{
    [DataContract]
    [KnownType(typeof(NoEffectSettingsDTO))]
    [KnownType(typeof(ClipEffectSettingsDTO))]
    [KnownType(typeof(FadeEffectSettingsDTO))]
    [KnownType(typeof(PanZoomOutEffectSettingsDTO))]
    [KnownType(typeof(PanZoomInEffectSettingsDTO))]
    [KnownType(typeof(PanEffectSettingsDTO))]
    public class BookingEffectSettingsDTO : BaseSettings
    {
        public BookingEffectSettingsDTO() : base()
        {
        }

        /// <summary>
        /// Parses into a fresh, empty store, so the result holds only what the XML supplies until a
        /// getter adds defaults.
        /// </summary>
        public BookingEffectSettingsDTO(string xmlSettings) : base()
        {
            ParseXml(xmlSettings);
        }

        public int Width 
        { 
            get
            {
                int returnValue = 1280;
                // TryParse sets returnValue to 0 on failure, and the check below then restores
                // 1280. For example, a stored "abc" or "-5" reads as 1280. Reading a missing Width
                // also stores "1280".
                Int32.TryParse(GetValue("Width", "", 1280.ToString()), out returnValue);
                if (returnValue <= 0)
                {
                    returnValue = 1280;
                }
                
                return returnValue;
            }
            set
            {
                // The setter uses CategoryName, which is empty here, so it writes the same bare
                // key that the getter reads. Zero or negative values are stored but read back as
                // the default.
                SetValue("Width", value.ToString());
            }
        }
        public int Height 
        { 
            get
            {
                int returnValue = 720;
                Int32.TryParse(GetValue("Height", "", 720.ToString()), out returnValue);
                if (returnValue <= 0)
                {
                    returnValue = 720;
                }

                return returnValue;
            }
            set
            {
            
                SetValue("Height", value.ToString());
            }
        }
        public int Fps 
        { 
            get
            {
                int returnValue = 30;
                Int32.TryParse(GetValue("Fps", "", 30.ToString()), out returnValue);
                if (returnValue <= 0)
                {
                    returnValue = 30; // default value
                }

                return returnValue;
            }
            set
            {
                SetValue("Fps", value.ToString());
            }
        }
        public bool IsPortrait
        {
            get
            {
                // There is no fallback: stored text other than true or false in some casing makes
                // Boolean.Parse throw FormatException.
                return Boolean.Parse(GetValue("IsPortrait", "", false.ToString()));
            }
            set
            {
                SetValue("IsPortrait", value.ToString());
            }
        }
        public BookingEffects BookingEffect
        {
            get
            {
                try
                {
                    // Text that is not an integer falls back to None. An integer with no named
                    // member is still cast and returned as is.
                    int value = Int32.Parse(GetValue("BookingEffect", "", ((int)BookingEffects.None).ToString()));
                    return (BookingEffects)value;
                }
                catch
                {
                    return BookingEffects.None;
                }                
            }
            set
            {
                SetValue("BookingEffect", ((int)value).ToString());
            }
        }
        /// <summary>
        /// Returned as raw text with the default "800kb"; no parsing or validation is done.
        /// </summary>
        public string Bitrate { get { return GetValue("Bitrate", "", "800kb"); } set { SetValue("Bitrate", value); } }
    }

    [DataContract]
    public class NoEffectSettingsDTO : BookingEffectSettingsDTO
    {
        /// <summary>
        /// The base constructors run first, then this line stores the effect number. Every new
        /// instance therefore already holds a BookingEffect entry.
        /// </summary>
        public NoEffectSettingsDTO()
        {
            BookingEffect = BookingEffects.None;
        }
    }

    [DataContract]
    public class ClipEffectSettingsDTO : BookingEffectSettingsDTO
    {
        public ClipEffectSettingsDTO()
        {
            BookingEffect = BookingEffects.Clip;
        }
    }

    [DataContract]
    public class FadeEffectSettingsDTO : BookingEffectSettingsDTO
    {
        public FadeEffectSettingsDTO()
        {
            BookingEffect = BookingEffects.Fade;
        }

        public bool FadeLoop
        {
            get
            {
                return Boolean.Parse(GetValue("FadeLoop", "", true.ToString()));
            }
            set
            {
                SetValue("FadeLoop", value.ToString());
            }
        }

        public float TransitionTime
        {
            get
            {
                float ret = 0.6F;
                // Commas are replaced with dots and the text is parsed with the invariant culture,
                // so "0,5" reads as 0.5. A failed parse gives 0, and any result up to 0.1 is
                // raised to 0.1.
                Single.TryParse(GetValue("TransitionTime", "", ret.ToString(CultureInfo.InvariantCulture)).Replace(",", "."), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out ret);
                if (ret <= 0.1)
                {
                    ret = 0.1F;
                }
                
                return ret;
            }
            set
            {

                // value.ToString() uses the current culture and may write a comma decimal. The
                // getter's comma replacement reads such text back correctly.
                SetValue("TransitionTime", value.ToString());
            }
        }
    }

    /// <summary>
    /// Inherits FadeLoop and TransitionTime. The Fade constructor runs first and writes Fade, then
    /// this constructor overwrites the value with Pan.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FadeEffectSettingsDTO))]
    public class PanEffectSettingsDTO : FadeEffectSettingsDTO
    {
        public PanEffectSettingsDTO()
        {
            BookingEffect = BookingEffects.Pan;
        }
    }

    [DataContract]
    public class PanZoomOutEffectSettingsDTO : PanEffectSettingsDTO
    {
        /// <summary>
        /// The constructor chain writes Fade, then Pan, then PanZoomOut. The last write is the
        /// value that stays.
        /// </summary>
        public PanZoomOutEffectSettingsDTO()
        {
            BookingEffect = BookingEffects.PanZoomOut;
        }
    }

    [DataContract]
    public class PanZoomInEffectSettingsDTO : PanEffectSettingsDTO
    {
        public PanZoomInEffectSettingsDTO()
        {
            BookingEffect = BookingEffects.PanZoomIn;
        }
    }
}
