/*
 * Reads an older slide-package layout whose root element is "slides". It builds a ZWFSlide for
 * each slide child and adds up the intro and outro lengths stored as root attributes. For this
 * layout it reports no feeds and no user-editable time.
 */
using System.Collections.Generic;
using System.Xml;


namespace SolriTro.Zwf.SxmlDocument.Loader
{
    class ZWFLoader10 : IZWFLoader
    {
        public bool getUserEditableTime(XmlDocument valvavelXmlDoc)
        {
            return false;
        }

        /// <summary>
        /// Sums the root's intro and outro lengths, trying the all-lowercase attribute name before
        /// the camel-case one. For introlength="5" and outroLength="3" the result is 8, and a root
        /// not named "slides" gives 0. int.Parse throws on a non-numeric value.
        /// </summary>
        public int GetFixedDuration(XmlDocument valvavelXmlDoc)
        {
            int duration = 0;
            XmlNode node = valvavelXmlDoc.SelectSingleNode("slides");
            if (node != null)
            {
                XmlAttribute attr = node.Attributes["introlength"];
                if (attr != null)
                {
                    duration += int.Parse(attr.Value);
                }
                else
                {
                    attr = node.Attributes["introLength"];
                    if (attr != null)
                    {
                        duration += int.Parse(attr.Value);
                    }
                }

                attr = node.Attributes["outrolength"];
                if (attr != null)
                {
                    duration += int.Parse(attr.Value);
                }
                else
                {
                    attr = node.Attributes["outroLength"];
                    if (attr != null)
                    {
                        duration += int.Parse(attr.Value);
                    }
                }
            }
            return duration;
        }


        public List<ZWFSlide> LoadSlides(XmlDocument valvavelXmlDoc)
        {
            List<ZWFSlide> slides = new List<ZWFSlide>();
            XmlNodeList slideNodes = valvavelXmlDoc.SelectNodes("slides/slide");
            foreach (XmlNode node in slideNodes)
            {
                ZWFSlide slide = new ZWFSlide();
                // Each slide parses its own node, and the list keeps document order.
                slide.Load(node);
                slides.Add(slide);
            }
            return slides;
        }


        public List<ZWFFeed> LoadFeeds(XmlDocument valvavelXmlDoc)
        {
            return new List<ZWFFeed>();
        }
    }
}
