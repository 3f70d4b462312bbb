/*
 * Builds one slide from an XML node. It keeps the node, reads the optional active and duration
 * attributes over the defaults set in the constructor, and turns each child node into a ZWFParam.
 */
using System.Collections.Generic;
using System.Xml;
using SolriTro.Zwf.SxmlDocument.Loader;

namespace SolriTro.Zwf.SxmlDocument
{
    public class ZWFSlide
    {
        public ZWFSlide()
        {
            IsActive = true;
            Params = new List<ZWFParam>();
        }

        public bool IsActive { get; set; }
        /// <summary>
        /// Duration in seconds
        /// </summary>
        public int SlideDuration { get; set; }
        public List<ZWFParam> Params { get; set; }
        public XmlNode OwnerNode { get; set; }

        public void Load(XmlNode node)
        {
            OwnerNode = node;
            XmlAttribute attr = node.Attributes["active"];
            if (attr != null)
            {
                // bool.Parse accepts only true or false, in any letter case, and throws on other
                // text after OwnerNode has already been set.
                IsActive = bool.Parse(attr.Value);
            }
            attr = node.Attributes["duration"];
            if (attr != null)
            {
                SlideDuration = int.Parse(ZWFLoader11.RemoveNonDigits(attr.Value));
            }
            // Each child node is taken whatever its name or node type, with no filtering.
            foreach (XmlNode paramNode in node.ChildNodes)
            {
                ZWFParam param = new ZWFParam();
                param.Load(paramNode);
                Params.Add(param);
            }
        }
    }
}
