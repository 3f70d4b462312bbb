/*
 * Turns a parsed sxml document into its fixed duration, slides, feeds and user-editable-time flag.
 * ZWFDocument.Init calls the duration, slide and feed methods in that order on the loader it gets
 * for the document.
 */
using System.Collections.Generic;
using SolriTro.Zwf.SxmlDocument;
using System.Xml;
using log4net;

namespace SolriTro.Zwf.SxmlDocument.Loader
{
    interface IZWFLoader
    {
        #region Interface IZWFLoader

        /// <summary>
        /// Return fixedDuration in seconds
        /// </summary>
        /// <param name="valvavelXmlDoc">Document to analyse</param>
        int GetFixedDuration(XmlDocument valvavelXmlDoc);
        List<ZWFSlide> LoadSlides(XmlDocument valvavelXmlDoc);
        List<ZWFFeed> LoadFeeds(XmlDocument valvavelXmlDoc);
        bool getUserEditableTime(XmlDocument valvavelXmlDoc);
        #endregion
    }
}
