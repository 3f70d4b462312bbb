/*
 * Reads a param node's name, its value and its textLines count. The value has its CDATA wrapper
 * removed, and GetValue restores the wrapper so the value can be written back unchanged.
 */
using System.Xml;

namespace SolriTro.Zwf.SxmlDocument
{
    public class ZWFParam
    {
        public ZWFParam()
        {
            IsCData = false;
        }
        public string Value { get; set; }
        public int TextLines { get; set; }
        public bool IsMultiLine
        {
            get
            {
                return TextLines > 1;
            }

        }
        public bool IsCData { get; set; }
        public XmlNode OwnerNode { get; set; }
        public string Name { get; set; }
        public bool IsVisible { get; set; }

        public void Load(XmlNode node)
        {
            Name = node.Attributes["name"].Value;
            OwnerNode = node;
            string val = node.InnerXml;
            // The inner XML is expected to be exactly one CDATA section: 9 characters are cut from
            // the front and 3 from the end. "<![CDATA[abc]]>" becomes "abc".
            if (val.Contains("<![CDATA["))
            {
                val = val.Substring(9); // Fjerner <[CDATA[ fra start
                val = val.Substring(0, val.Length - 3); // Fjerner ]]> fra end
                IsCData = true;
            }
            Value = val;
            IsVisible = true;
            // An absent, empty or non-numeric textLines gives 1. For example, "3" makes
            // IsMultiLine true and "abc" gives 1.
            XmlAttribute textLinesAttribute = node.Attributes["textLines"];
            if (textLinesAttribute != null && !string.IsNullOrEmpty(textLinesAttribute.Value))
            {
                try
                {
                    TextLines = int.Parse(textLinesAttribute.Value);
                }
                catch
                {
                    TextLines = 1;
                }
            }
            else { TextLines = 1; }
        }

        /// <summary>
        /// Returns the raw value wrapped in CDATA markers when the loaded value had them, and the
        /// plain value otherwise.
        /// </summary>
        public string GetValue()
        {
            if (IsCData)
            {
                return "<![CDATA[" + Value + "]]>";
            }
            return Value;
        }


    }
}
