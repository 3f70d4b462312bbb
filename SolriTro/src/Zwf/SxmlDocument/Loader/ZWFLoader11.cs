/*
 * Reads a contentpackage document. It gives the intro plus outro length as the fixed duration,
 * builds one ZWFSlide per slide node and one ZWFFeed per feed node, and reads the userEditableTime
 * flag. Each slide and feed parses its own node through its Load method.
 */
using System;
using System.Collections.Generic;
using SolriTro.Zwf.SxmlDocument;
using System.Xml;
using log4net;
using System.Text.RegularExpressions;

namespace SolriTro.Zwf.SxmlDocument.Loader
{

    class ZWFLoader11 : IZWFLoader
    {
        #region IZWFLoader Members
        /// <summary>
        /// Matches every character that is not a digit, so Replace with an empty string keeps only
        /// the digits.
        /// </summary>
        private static Regex digitsOnly = new Regex(@"[^\d]");
        protected static ILog log = LogManager.GetLogger(typeof(ZWFLoader11));

        public bool getUserEditableTime(XmlDocument valvavelXmlDoc)
        {
            XmlNode node = valvavelXmlDoc.SelectSingleNode("contentpackage");
            XmlAttribute attribute = node.Attributes["userEditableTime"];
            // An absent attribute gives false. A present value must be "true" or "false" (any
            // case), or bool.Parse throws.
            return attribute != null && bool.Parse(attribute.Value);
        }

        /// <summary>
        /// Example: introlength="5s" and outrolength="10" give 5 + 10 = 15.
        /// </summary>
        public int GetFixedDuration(XmlDocument valvavelXmlDoc)
        {
            int retVal = 0;
            try
            {
 
                XmlNode node = valvavelXmlDoc.SelectSingleNode("contentpackage/slides");
                if (node != null)
                {
                    XmlAttribute atr = node.Attributes["introlength"];
                    if (atr != null)
                    {
                        retVal = retVal + int.Parse(RemoveNonDigits(atr.Value));
                    }
                    else
                    {
                        // The all-lowercase attribute name is tried first and the camel-case
                        // spelling is the fallback. If both are missing, atr is null and the
                        // resulting exception goes to the catch below.
                        atr = node.Attributes["introLength"];
                        retVal = retVal + int.Parse(RemoveNonDigits(atr.Value));
                    }
                    atr = node.Attributes["outrolength"];
                    if (atr != null)
                    {
                        retVal = retVal + int.Parse(RemoveNonDigits(atr.Value));
                    }
                    else
                    {
                        atr = node.Attributes["outroLength"];
                        retVal = retVal + int.Parse(RemoveNonDigits(atr.Value));
                    }


                }
            }
            catch (Exception ex)
            {
                // On any parse failure the warning is logged and the sum reached so far is
                // returned. If intro parses but outro fails, only the intro length comes back.
                log.Warn("Failed to parse duration for zwf with exception: " + ex);
            }
            return retVal;
            
        }

        public List<ZWFSlide> LoadSlides(XmlDocument valvavelXmlDoc)
        {
            List<ZWFSlide> retVal = new List<ZWFSlide>();
            // The result is in document order, and it is an empty list when there are no slide
            // nodes.
            XmlNodeList nodes = valvavelXmlDoc.SelectNodes("contentpackage/slides/slide");
            foreach (XmlNode item in nodes)
            {
                ZWFSlide slide = new ZWFSlide();
                slide.Load(item);
                retVal.Add(slide);
            }
            return retVal;
        }
        public List<ZWFFeed> LoadFeeds(XmlDocument valvavelXmlDoc)
        {
			List<ZWFFeed> retVal = new List<ZWFFeed>();
            // Feed nodes are read the same way as slides: in document order, giving an empty list
            // when there are none.
            var nodes = valvavelXmlDoc.SelectNodes("contentpackage/feeds/feed");
            foreach (XmlNode node in nodes)
            {
                ZWFFeed feed = new ZWFFeed();
                feed.Load(node);
                retVal.Add(feed);
            }
            return retVal;
        }
        #endregion
        #region LocalMethods
        /// <summary>
        /// Strips signs and decimal points along with units: "-2.5s" becomes "25". A value with no
        /// digits becomes "", and int.Parse then throws.
        /// </summary>
        public static string RemoveNonDigits(string stringToBeCleaned)
        {

            return digitsOnly.Replace(stringToBeCleaned, "");
        }

        #endregion
    }
}
