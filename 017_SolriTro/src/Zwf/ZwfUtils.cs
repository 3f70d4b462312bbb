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
            var zwfFileWriter = new XmlTextWriter(stream, Encoding.Unicode);
            valvavelXmlDoc.WriteContentTo(zwfFileWriter);
            zwfFileWriter.Close();
            stream.Close();
        }
    }
}
