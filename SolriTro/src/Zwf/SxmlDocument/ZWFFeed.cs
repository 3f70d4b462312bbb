/*
 * Reads a feed node's attributes and URL text and remembers whether the URL was wrapped in CDATA,
 * so GetUrl can write it back in the same form.
 */
using System.Xml;

namespace SolriTro.Zwf.SxmlDocument
{
    public class ZWFFeed : ZWFUserData
    {
        public ZWFFeed()
        {
            IsCData = false;
        }
        public bool IsCData { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string URL { get; set; }
        public bool Edit { get; set; }
        /// <summary>
        /// IsReadOnly is stored as the inverse of Edit, so setting either one changes the other.
        /// </summary>
        public bool IsReadOnly 
        {
            get
            {
                return !Edit;
            }
            set 
            {
                Edit = !value;
            }
        }
        public int Refresh { get; set; }
        public XmlNode OwnerNode { get; set; }

        /// <summary>
        /// The name, refresh, edit and filename attributes are all required. If one is missing the
        /// code dereferences null, and if refresh or edit cannot be parsed the parse throws.
        /// </summary>
        public void Load(XmlNode node)
        {
            Name = node.Attributes["name"].Value;
            Refresh = int.Parse(node.Attributes["refresh"].Value);
            Edit = bool.Parse(node.Attributes["edit"].Value);
            FileName = node.Attributes["filename"].Value;
            OwnerNode = node;
            IsCData = node.InnerXml.Contains("<![CDATA[");
            // InnerText leaves out the CDATA markers, so URL holds the bare address and GetUrl
            // adds the markers back when IsCData is set.
            URL = node.InnerText;
            
        }

        public string GetUrl()
        {
            if (IsCData)
            {
                return "<![CDATA[" + URL + "]]>";
            }
            return URL;
        }
    }
}
