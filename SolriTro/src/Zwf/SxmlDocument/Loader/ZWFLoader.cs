using System.Xml;

namespace SolriTro.Zwf.SxmlDocument.Loader
{
    class ZWFLoader
    {
        private static readonly ZWFLoader instance = new ZWFLoader();
        private readonly IZWFLoader loader10 = new ZWFLoader10();
        private readonly IZWFLoader loader11 = new ZWFLoader11();

        private ZWFLoader()
        {
        }

        public static ZWFLoader Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Return the loader for the format of the document: 1.0 has the root "slides", 1.1 the root "contentpackage"
        /// </summary>
        /// <param name="valvavelXmlDoc">Document to analyse</param>
        public IZWFLoader getLoader(XmlDocument valvavelXmlDoc)
        {
            if (valvavelXmlDoc.SelectSingleNode("slides") != null)
            {
                return loader10;
            }
            return loader11;
        }
    }
}
