using System.IO;
using System.Xml;

namespace SolriTro.Zwf
{
    /// <summary>
    /// A W3C widget: a .wgt with a config.xml, whose start file is widget/content@src.
    /// </summary>
    public class Wgt3Handler : WgtHandler
    {
        public Wgt3Handler(DirectoryInfo tempDir)
            : base(tempDir)
        {
        }

        /// <summary>
        /// Also used by BuildPlayFile, so the smart values are written into the file that is started.
        /// </summary>
        public override FileInfo GetStartupFile(bool fallback)
        {
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(TempDir.FullName, "config.xml"));
            // config.xml is normally in the namespace http://www.w3.org/ns/widgets
            XmlElement contentNode = config.DocumentElement["content", config.DocumentElement.NamespaceURI];
            if (contentNode != null && contentNode.HasAttribute("src"))
            {
                FileInfo startupFile = GetPackageFile(contentNode.GetAttribute("src"));
                if (startupFile != null)
                {
                    return startupFile;
                }
            }
            return base.GetStartupFile(fallback);
        }
    }
}
