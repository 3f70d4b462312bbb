/*
 * Handles first-generation packages whose editable content is an XML file read by a Flash movie.
 * The constructors locate that edit XML from content/publisher/edit. CreateSxmlFile then produces
 * the sxml file from one of these: an existing *.sxml, a built-in empty package, an XSLT transform
 * of the edit XML, or the edit XML itself. PrepareForStartup later reads the slides in that sxml
 * file and writes each parameter value back into the edit XML at its XPath. Durations and feeds
 * come from the sxml file rather than the settings document, and this handler offers no edit file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LorvoDex.Entities;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml;
using SolriTro.Zwf.SxmlDocument;
using SolriTro.Zwf.Feed;

namespace SolriTro.Zwf
{
	public class Zwf1Handler : ZwfBaseHandler
	{
        #region Private variables
        /// <summary>
        /// The edit XML inside the package, set by the constructors. It is null when there is no
        /// settings document, no edit node, or the path resolves outside the folder.
        /// </summary>
        private FileInfo FlashXmlFile;
        /// <summary>
        /// An empty package with version 1.1, used when neither settings nor an edit XML can be
        /// loaded.
        /// </summary>
        string defaultSXML = "<contentpackage version=\"1.1\" userEditableTime=\"true\"></contentpackage>";
		#endregion

        #region Constructors
        /// <summary>
        /// Both constructors do the same lookup; this one takes the settings document from the
        /// caller, while the other leaves it to the base class.
        /// </summary>
        public Zwf1Handler(DirectoryInfo tempDir, XmlDocument settingsDocument)
			: base(tempDir, settingsDocument) {
            if (SettingsDocument != null)
            {
                XmlNode n = SettingsDocument.SelectSingleNode("content/publisher/edit");
                if (n != null) {
                    log.Debug("ZWF: Load: Found following flash edit-xml " + n.InnerXml + ".");
                    FlashXmlFile = GetPackageFile(n.InnerXml);
                }
            }
		}

        public Zwf1Handler(DirectoryInfo tempDir)
			: base(tempDir)
		{
            if (SettingsDocument != null)
            {
                XmlNode n = SettingsDocument.SelectSingleNode("content/publisher/edit");
                if (n != null)
                {
                    log.Debug("ZWF: Load: Found following flash edit-xml " + n.InnerXml + ".");
                    FlashXmlFile = GetPackageFile(n.InnerXml);
                }
            }
		}
        #endregion

        /// <summary>
        /// The same containment check as in the other handlers: it resolves against the package
        /// folder with a trailing separator and returns null for "../x.xml" or any other path that
        /// lands outside it.
        /// </summary>
        private FileInfo GetPackageFile(string relativePath)
        {
            string baseDir = Path.GetFullPath(TempDir.FullName);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, relativePath));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return new FileInfo(fullPath);
        }
        
        /// <summary>
        /// Always throws NotSupportedException, and ApplyDefaultSettings in this class accordingly
        /// sets no Editable value.
        /// </summary>
        public override FileInfo GetEditFile()
        {
            throw new NotSupportedException("This version of ZWF does not have an edit flash");
        }
        
        /// <summary>
        /// Returns the package's sxml file, building valvavel.sxml on first use. An existing
        /// valvavel.sxml is reused as is, so later calls keep whatever it holds.
        /// </summary>
        public override FileInfo CreateSxmlFile()
        {
            FileInfo valvavelXmlFile = null;
            
            // Without settings, any *.sxml already in the folder is used, namely the first one
            // GetFiles returns.
            if(SettingsDocument == null)
            {
                log.Debug("No selected sxml file. Search the directory for one.");
                FileInfo[] sxmlfiles = this.TempDir.GetFiles("*.sxml");
                if (sxmlfiles != null && sxmlfiles.Length > 0)
                {
                    return sxmlfiles[0];
                }
            }
            
            if(SettingsDocument == null)
            {
                // No value in the settings document -> this is probably not a valvavel zwf. Lets create the default one!
                log.Debug("This handler got no settings document, wil therefore create a standard sxml file.");

                // Any earlier valvavel.sxml is replaced with a freshly written default package.
                valvavelXmlFile = new FileInfo(Path.Combine(TempDir.FullName, "valvavel.sxml"));
                if (valvavelXmlFile.Exists) { valvavelXmlFile.Delete(); }
                using (valvavelXmlFile.Create()) { }

                XmlDocument d = new System.Xml.XmlDocument();
                d.LoadXml(this.defaultSXML);
                ZwfUtils.SaveValvavelXmlFile(valvavelXmlFile.OpenWrite(), d);
                return valvavelXmlFile;
            }
            
            // Get the valvavel xml file
            valvavelXmlFile = new FileInfo(Path.Combine(TempDir.FullName, "valvavel.sxml"));
            if (!valvavelXmlFile.Exists)
            {
                // An empty transform node counts as no transform.
                XmlNode n = SettingsDocument.SelectSingleNode("content/publisher/transform");
                FileInfo xslFile = null;
                if (n != null && n.InnerXml != "")
                {
                    xslFile = GetPackageFile(n.InnerXml);
                }

                XmlDocument myXmlDocument = new XmlDocument();
                // With no resolver, DTDs and external references are not fetched.
                myXmlDocument.XmlResolver = null;
                if (FlashXmlFile != null && FlashXmlFile.Exists)
                {
                    if (xslFile != null && xslFile.Exists)
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(FlashXmlFile.FullName, FileMode.Open, FileAccess.Read))
                            {
                                // DTDs are parsed, but with a null resolver external entities are
                                // not loaded.
                                XmlReaderSettings readerSettings = new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Parse };
                                XPathDocument xpathDocument = new XPathDocument(XmlReader.Create(fs, readerSettings));
                                StringBuilder output = new StringBuilder();
                                TextWriter writer = new StringWriter(output);
                                XslCompiledTransform newTransform = new XslCompiledTransform();
                                // The stylesheet maps the edit XML into sxml form, and the
                                // resulting text is parsed into myXmlDocument.
                                newTransform.Load(xslFile.FullName);
                                newTransform.Transform(xpathDocument, null, writer);
                                writer.Close();
                                myXmlDocument.LoadXml(output.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            // After a failed transform the document stays empty, and it is still
                            // saved below.
                            log.Warn("Corrupt ZWF-file failed.");
                            log.Debug("With following exception: " + ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            myXmlDocument.Load(FlashXmlFile.FullName);
                        }
                        catch (Exception e)
                        {
                            log.Warn("Failed to load the edit-xml file (without using an xslt-file).");
                            log.Debug("With following exception: " + e);
                        }
                    }
                }
                else
                {
                    // There is no edit XML to read, so the default package is used.
                    log.Warn("Failed to load");
                    try
                    {
                        myXmlDocument.LoadXml(this.defaultSXML);
                    }
                    catch (Exception exc)
                    {
                        log.Warn("Failed to load the default sxml-file.");
                        log.Debug("With following exception: " + exc);
                    }
                }

                // Whatever was loaded, possibly an empty document after a failure, is written as
                // the new valvavel.sxml.
                using (FileStream fs = valvavelXmlFile.Create())
                {
                    ZwfUtils.SaveValvavelXmlFile(fs, myXmlDocument);
                }
            }

            // Refresh updates the cached Exists and Length values after the file was created.
            valvavelXmlFile.Refresh();
            return valvavelXmlFile;
        }

        /// <summary>
        /// Copies slide parameter values from the sxml file into the edit XML and saves it in the
        /// edit XML's own encoding. Slides are looked for under contentpackage/slides/slide, then
        /// under slides/slide. Each child of a slide carries an xpath attribute. Without '@', the
        /// node at that path gets the parameter's text; with '@', the text before it selects the
        /// node and the text after it names the attribute. Targets that cannot be found are logged
        /// and skipped, and a null sxmlFile makes the call do nothing.
        /// </summary>
        public override void PrepareForStartup(FileInfo sxmlFile)
        {
            string encodingStr = "utf-8";
            if (sxmlFile == null)
            {
                log.Debug("Nothing to prepare since this zwf does not have an sxml file");
                return;
            }
            
            XmlDocument valvavelXmlDocument = new System.Xml.XmlDocument();
            valvavelXmlDocument.XmlResolver = null;
            log.Debug("ZWF: Load: Will load valvavel xml from " + sxmlFile.FullName);
            // Load throws on a missing or malformed sxml file, and there is no catch here.
            valvavelXmlDocument.Load(sxmlFile.FullName);
            

            XmlDocument flashXmlDocument = new System.Xml.XmlDocument();
            flashXmlDocument.XmlResolver = null;
            if (FlashXmlFile != null)
            {
                string flash_xml_path = FlashXmlFile.FullName;
                log.Debug("ZWF: Load: Will load flash xml from " + flash_xml_path);
                // Without an edit XML the document stays empty, so no XPath matches and nothing is
                // saved.
                flashXmlDocument.Load(flash_xml_path);
            }
            else
            {
                log.Debug("ZWF: Load: No edit-file in this xml. Skipping loading of it.");
            }

            //show the encoding
            if (flashXmlDocument.FirstChild != null && flashXmlDocument.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
            {// flashXmlDocument contains a XmlDeclaration
                XmlDeclaration decl = (XmlDeclaration)flashXmlDocument.FirstChild;
                // A declaration without an encoding keeps utf-8, the encoding XML then means
                if (decl.Encoding.Length > 0)
                {
                    // For example, encoding="ISO-8859-1" makes the save below use that encoding,
                    // so the bytes match the declaration.
                    encodingStr = decl.Encoding;
                }
            }

            
            XmlNodeList slideNodeList = valvavelXmlDocument.SelectNodes("contentpackage/slides/slide");
            if (slideNodeList == null || slideNodeList.Count == 0)
            {
                slideNodeList = valvavelXmlDocument.SelectNodes("slides/slide");
            }
            if (slideNodeList != null)
            {
                foreach (XmlNode slideNode in slideNodeList)
                {
                    foreach (XmlNode paramNode in slideNode.ChildNodes)
                    {
                        string xpathstr = paramNode.Attributes["xpath"].Value;
                        if (xpathstr.Contains("@"))
                        { // If xpath contanin atribute

                            log.Debug("ZWF: Load: This param will update an attribute");
                            // For example, "settings/title@color" selects "settings/title" and
                            // sets its color attribute; anything after a second '@' is ignored.
                            string[] split = xpathstr.Split('@');
                            log.Debug("ZWF: Load: Will select node with name: " + split[0]);
                            XmlNode xmlNode = flashXmlDocument.SelectSingleNode(split[0]);
                            if (xmlNode == null || xmlNode.Attributes[split[1]] == null)
                            {
                                log.Debug("ZWF: Load: Could not find attribute with following xpath:" + xpathstr);
                            }
                            else
                            {
                                // Attribute values are lower-cased, so "Red" is stored as "red";
                                // node text set below keeps its case.
                                xmlNode.Attributes[split[1]].Value = paramNode.InnerText.ToLower();
                                log.Debug("ZWF: Load: Updated attribute with xpath \"" + xpathstr + "\" with innertext: \"" + paramNode.InnerText + "\".");
                            }
                        }
                        else
                        {
                            log.Debug("ZWF: Load: This param will update a node");
                            XmlNode xmlNode = flashXmlDocument.SelectSingleNode(xpathstr);
                            if (xmlNode == null)
                            {
                                log.Debug("ZWF: Load: Could not find node with following xpath:" + xpathstr);
                            }
                            else
                            {
                                xmlNode.InnerText = paramNode.InnerText;
                                log.Debug("ZWF: Load: Updated node with xpath \"" + paramNode.Attributes["xpath"].Value + "\" with innertext: \"" + paramNode.InnerText + "\".");
                            }
                        }
                    }
                }
            }

            
            
            // Save new FlashXMLDocument
            if (FlashXmlFile != null)
            {
                log.Debug("ZWF: Load: Will now save the result of the changes in the xml-file.");
                try
                {
                    // Encoding.GetEncoding throws for an unknown name; that failure and any write
                    // error are logged and rethrown to the caller.
                    Encoding encoding = Encoding.GetEncoding(encodingStr);
                    XmlTextWriter writer = new XmlTextWriter(FlashXmlFile.FullName, encoding);
                    // WriteContentTo also writes the declaration node, so the file keeps its
                    // declaration.
                    flashXmlDocument.WriteContentTo(writer);
                    writer.Close();
                }
                catch (Exception e)
                {
                    log.Debug("ZWF: Load: Failed to save the xml-file.");
                    throw e;
                }
            }
            else
            {
                log.Debug("ZWF: Load: No edit-file in this zwf. Skipping save");
            }
        }

        
        public override TimeSpan GetDefaultDuration(FileInfo sxmlFile)
        {
            return GetDefaultDurationStatic(sxmlFile);
            
        }

        /// <summary>
        /// Loads the sxml file into a ZWFDocument and takes its TotalDuration as seconds, so 90
        /// gives 1 minute 30 seconds.
        /// </summary>
        public static TimeSpan GetDefaultDurationStatic(FileInfo sxmlFile)
        {
            SxmlDocument.ZWFDocument zwf = new SxmlDocument.ZWFDocument();
            zwf.Load(sxmlFile);
            return new TimeSpan(0, 0, zwf.TotalDuration);
        }

      

        /// <summary>
        /// Loads the sxml with no resolver and throws if the file is missing or not well-formed.
        /// </summary>
        public XmlDocument GetSxmlDocument(FileInfo sxmlFile)
        {
            XmlDocument valvavelXmlDocument = new System.Xml.XmlDocument();
            valvavelXmlDocument.XmlResolver = null;
            valvavelXmlDocument.Load(sxmlFile.FullName); 
            return valvavelXmlDocument;
        }

        /// <summary>
        /// Feeds come from contentpackage/feeds/feed in the sxml file; a null or missing file gives
        /// an empty list.
        /// </summary>
        public override List<IZwfFeed> GetFeeds(FileInfo sxmlFile)
        {
            
            List<IZwfFeed> feeds = new List<IZwfFeed>();
            if(sxmlFile != null && sxmlFile.Exists)
            {
                XmlDocument sxmlDocument = GetSxmlDocument(sxmlFile);
                XmlNodeList feednodes = sxmlDocument.SelectNodes("contentpackage/feeds/feed");
                foreach (XmlNode node in feednodes)
                {
                    feeds.Add(new ZwfFeed(node.Attributes["name"].Value, node.InnerText, node.Attributes["filename"].Value));
                }
            }

            return feeds;
        }

        public override string Version()
        {
            return "1.0";
        }

        /// <summary>
        /// Appley the default settings that are part of all ZWF's
        /// </summary>
        /// <param name="sxmlFile">The file to read the settings from</param>
        /// <param name="settings">The settings object to apply the settings to</param>
        public override void ApplyDefaultSettings(FileInfo sxmlFile, BaseSettings settings)
        {
            // Only HasFeeds is set; Editable is left unset because GetEditFile always throws for
            // this version.
            settings.SetValue("HasFeeds", (GetFeeds(sxmlFile).Count > 0).ToString(), "");
        }
    }
}
