/*
 * Describes how content should be produced for a target: its size, rotation, maximum size, fit
 * mode and refresh interval, some processing flags, and URL placeholder replacements. ToString
 * folds these into a compact key string. Clone copies every property and gives the copy its own
 * UrlReplace dictionary, so changing one dictionary leaves the other as it was.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Linq;
using LorvoDex.Entities;

namespace Valvavel.Contracts.Server.Definitions
{
    public class ContentProperties
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Rotation { get; set; }
        public int MaxSize { get; set; }
        public FitModes FitMode { get; set; }
        public TimeSpan RefreshInterval { get; set; }
        public bool ConvertToImage { get; set; }
        public bool UnpackOnServer { get; set; }
        public bool AllowRepeat { get; set; }
        private int _maxNumRepeats = 9999;
        public int MaxNumRepeats { get { return _maxNumRepeats; } set { _maxNumRepeats = value; } }
        public bool UnsubscribeAfterDownload { get; set; }
        public Dictionary<string, string> UrlReplace { get; set; }
        public bool IsThubmnail { get; set; }
        public string ImageExtension = ".png";
        public ImageFormat ImageFormat = ImageFormat.Png;

        /// <summary>
        /// Only AllowRepeat is switched on here; the sizes stay 0 and UrlReplace stays null.
        /// </summary>
        public ContentProperties()
        {
            AllowRepeat = true;
        }

        /// <summary>
        /// Chains to the full constructor with no size limit (int.MaxValue) and a one-minute
        /// refresh interval, then stores the replacements.
        /// </summary>
        public ContentProperties(int width, int height, int rotation, Dictionary<string, string> UrlReplace, FitModes fitMode)
            : this(width, height, rotation, int.MaxValue, new TimeSpan(0, 1, 0), fitMode)
        {
            this.UrlReplace = UrlReplace;
        }

        public ContentProperties(int width, int height, int rotation, int maxSize, TimeSpan refreshInterval, FitModes fitMode)
        {
            this.Width = width;
            this.Height = height;
            this.Rotation = rotation;
            this.MaxSize = maxSize;
            this.RefreshInterval = refreshInterval;
            this.FitMode = fitMode;
            this.AllowRepeat = true;
        }
        public override string ToString()
        {
            string suffix = "";
            try
            {
                // Looks up {UserData1} to {UserData3} in order and appends each value found,
                // except "unknown"; a null dictionary adds nothing.
                for (int i = 0; i < 3; i++)
                {
                    string ud;
                    if (UrlReplace != null && UrlReplace.TryGetValue("{UserData" + (i + 1) + "}", out ud) && ud != "unknown")
                    {

                        suffix += "_" + ud;
                    }
                }
                if (IsThubmnail)
                    suffix += "_thumb";
                if (UnpackOnServer)
                    suffix += "_unpack";
                if (ConvertToImage)
                    suffix += "_toimg";
            }
            catch (Exception) { }
            // For example, 1920 by 1080, rotation 90, no size limit, Fill, UserData1 "a" and a
            // thumbnail give 1920x1080r90sMAXmFill_a_thumb.
            return Width + "x" + Height + "r" + Rotation + "s" + (MaxSize == int.MaxValue ? "MAX" : MaxSize + "") + "m" + FitMode + suffix;
        }

        public ContentProperties Clone()
        {
            // Value members are copied across directly; only UrlReplace gets a new dictionary, and
            // its key and value strings are shared with the original.
            return new ContentProperties
            {
                Width = Width,
                Height = Height,
                Rotation = Rotation,
                MaxSize = MaxSize,
                RefreshInterval = RefreshInterval,
                FitMode = FitMode,
                ConvertToImage = ConvertToImage,
                UnpackOnServer = UnpackOnServer,
                AllowRepeat = AllowRepeat,
                MaxNumRepeats = MaxNumRepeats,
                UnsubscribeAfterDownload = UnsubscribeAfterDownload,
                IsThubmnail = IsThubmnail,
                ImageExtension = ImageExtension,
                ImageFormat = ImageFormat,
                UrlReplace = UrlReplace == null ? null : UrlReplace.ToDictionary(a => a.Key, b => b.Value)
            };
        }
    }

}
