using System.IO;
using System.Text;
using System.Xml;
using log4net;

namespace SolriTro.Zwf
{
    public class ZwfUtils
    {
        protected static ILog log = LogManager.GetLogger(typeof(ZwfUtils));

        public static void SaveValvavelXmlFile(FileStream stream, XmlDocument valvavelXmlDoc)
        {
            // The file is written as UTF-16, so a declaration must say so or the file can't be read back
            XmlDeclaration declaration = valvavelXmlDoc.FirstChild as XmlDeclaration;
            if (declaration != null)
            {
                declaration.Encoding = "utf-16";
            }
            var zwfFileWriter = new XmlTextWriter(stream, Encoding.Unicode);
            valvavelXmlDoc.WriteContentTo(zwfFileWriter);
            zwfFileWriter.Close();
            stream.Close();
        }
    }
}
