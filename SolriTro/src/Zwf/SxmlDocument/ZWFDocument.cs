/*
 * Holds a loaded sxml document together with its fixed duration, slides, feeds and total duration.
 * Either Load overload stores the XML and runs Init, which gets a loader for the document and
 * fills the properties from it. TotalDuration is then computed from the fixed part and the active
 * slides.
 */
using System.Collections.Generic;

namespace SolriTro.Zwf.SxmlDocument
{
    using System.Xml;
    using System.IO;
    using Loader;

    public class ZWFDocument
    {

        /// <summary>
        /// Load(XmlDocument) replaces this instance, while Load(FileInfo) loads into it.
        /// </summary>
        XmlDocument valvavelXmlDoc = new XmlDocument();
        IZWFLoader currentZWFLoader;
        public ZWFDocument()
        {
        }

        public void Load(XmlDocument doc)
        {
            valvavelXmlDoc = doc;
            Init();
        }
        public void Load(FileInfo file)
        {
            // If the file is missing, nothing is loaded and Slides, Feeds and the durations keep
            // their earlier values (null and zero on a new instance).
            if (file.Exists)
            {
                valvavelXmlDoc.Load(file.FullName);
                Init();
            }
        }

        public int FixedDuration { get; set; }
        public int TotalDuration { get; set; }
        public List<ZWFSlide> Slides { get; set; }
        public List<ZWFFeed> Feeds { get; set; }

        #region LocalMethods
        private void Init()
        {
            // Slides must be loaded before GetDuration runs, because GetDuration iterates them.
            currentZWFLoader = ZWFLoader.Instance.getLoader(valvavelXmlDoc);
            FixedDuration = currentZWFLoader.GetFixedDuration(valvavelXmlDoc);
            Slides = currentZWFLoader.LoadSlides(valvavelXmlDoc);
            Feeds = currentZWFLoader.LoadFeeds(valvavelXmlDoc);
            GetDuration();
        }
        /// <summary>
        /// Example: fixed 15, active slides of 10 and 20, and an inactive one of 5 give a total of
        /// 45. Call it again after changing slides to refresh TotalDuration.
        /// </summary>
        internal void GetDuration()
        {
            int duration = 0;
            try { duration = duration + FixedDuration; }
            catch
            {
            }
            foreach (ZWFSlide slide in Slides)
            {
                if (slide.IsActive)
                    duration = duration + slide.SlideDuration;
            }
            TotalDuration = duration;
        }

        #endregion
    }
}
