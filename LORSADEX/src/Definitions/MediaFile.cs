/*
 * Describes one media item of a booking: where its file lives, its size, timing, order and media
 * type, plus custom booking and file data kept as XML strings. An instance can be built from an
 * XML element, from that element as a string, from a file on disk, or empty and then filled
 * through its properties. GetCustomProperties and GetCustomFileProperties turn the custom XML into
 * name/value maps, CompareTo sorts by Order, and Serialize produces a binary copy of the whole
 * object.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

using LORSADEX.IPComm;
using System.Runtime.Serialization.Formatters.Binary;

using LORSADEX.Definitions.Debug;
using LorvoDex.Entities;

namespace LORSADEX.Definitions
{
    [Serializable()]
    public class MediaFile : IMediaFile, IComparable
    {
        private int id;
        private TimeSpan duration;
        private long length;
        private int order;
        private string name;
        private string extension;
        private string fileUrl;
        private DateTime lastWriteTime;
        private FILE_TYPES fileType;
        private string mediaType;
        private string mediaEnconding;
        private bool ready;

        /// <summary>
        /// IsOriginal is set here, but Load then overwrites it from the itemid attribute.
        /// </summary>
        public MediaFile(XmlNode node) 
            :this()
        {
            IsOriginal = true;
            Load(node);
        }

        /// <summary>
        /// serialData must start with the media element itself: if an XML declaration or comment
        /// comes first, FirstChild is that node, which has no attributes, and Load throws.
        /// </summary>
        public MediaFile(string serialData)
            : this()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(serialData);
            Load(doc.FirstChild);
        }

        /// <summary>
        /// FileInfo.Length throws for a missing file, so the file must exist; Id and Identifier are
        /// left unset.
        /// </summary>
        public MediaFile(FileInfo file)
            : this()
        {
            this.Extension = file.Extension;
            this.FileURL = file.FullName;
            this.LastWriteTime = file.LastWriteTime;
            this.length = file.Length;
            this.Name = file.Name;
            this.Ready = file.Exists;
        }

        public MediaFile()
        {
            this.Mute = false;
        }

        /// <summary>
        /// Every attribute read outside the try must exist and parse, and both the CustomFileData
        /// and CustomBookingData child elements must be present; otherwise the exception reaches
        /// the caller.
        /// </summary>
        private void Load(XmlNode node)
        {

            
            // An itemid of "0" marks the original; any other value marks a copy.
            string orgItemId = node.Attributes["itemid"].Value;
            if (orgItemId == "0")
            {
                this.IsOriginal = true;
            }
            else
            {
                this.IsOriginal = false;
            }
            
            // Id, Identifier and Name all come from the id attribute, so id="17" gives 17, "17"
            // and "17".
            Id = Int32.Parse(node.Attributes["id"].Value);
            Identifier = Id.ToString();
            Name = node.Attributes["id"].Value;

            // An invalid path makes FileInfo throw; OrgName and Ready are then left unset, while
            // FileURL below still takes the raw value.
            try
            {
                FileInfo file = new FileInfo(node.Attributes["fileinfo"].Value);
                OrgName = file.Name;
                Ready = file.Exists;
            }
            catch { }


            // duration is a TimeSpan string such as "00:00:10", lastwritetime is a tick count, and
            // filetype is a FILE_TYPES member name matched case-sensitively.
            Duration = TimeSpan.Parse(node.Attributes["duration"].Value);
            Extension = node.Attributes["extension"].Value;
            LastWriteTime = new DateTime(long.Parse(node.Attributes["lastwritetime"].Value));
            Length = long.Parse(node.Attributes["length"].Value);
            Order = Int32.Parse(node.Attributes["order"].Value);
            FileURL = node.Attributes["fileinfo"].Value;
            FileTypes = (FILE_TYPES)Enum.Parse(typeof(FILE_TYPES), node.Attributes["filetype"].Value);

            string mediaFormat = node.Attributes["mediaformat"].Value;

            CustomFileData = node.SelectSingleNode("CustomFileData").InnerXml;
            CustomBookingData = node.SelectSingleNode("CustomBookingData").InnerXml;

            // Splits "TYPE(ENCODING)": "VIDEO(H264)" gives pos 5 and MediaType "VIDEO", and
            // dropping the last character of "H264)" gives MediaEncoding "H264".
            int pos = mediaFormat.IndexOf("(");
            if (pos > 0)
            {
                string mediaType = mediaFormat.Substring(0, pos);
                string mediaEncoding = mediaFormat.Substring(pos + 1);
                mediaEncoding = mediaEncoding.Substring(0, mediaEncoding.Length - 1);

                MediaType = mediaType;
                MediaEncoding = mediaEncoding;
            }
            else
            {
                // With no "(" in the string, or with one at the very start, the whole string is
                // the media type and the encoding is set to "IMAGE_JPG".
                MediaType = mediaFormat;
                MediaEncoding = "IMAGE_JPG";
            }

        }

        /// <summary>
        /// BinaryFormatter writes the whole object graph, so every field type must be serializable.
        /// </summary>
        public Byte[] Serialize()
        {
            BinaryFormatter b = new BinaryFormatter();
            Byte[] mediaFile = null;
            using (System.IO.MemoryStream s = new MemoryStream())
            {
                    b.Serialize(s, this);
                    mediaFile = s.ToArray();
            
                b = null;
            }
            

                return mediaFile;
            
        }


        public string CustomFileData { get; set; }
        public string CustomBookingData { get; set; }

        /// <summary>
        /// Collects every param element at any depth of CustomBookingData, so a param named "a"
        /// with value "1" gives the entry a → 1. Any error is swallowed and the map built so far is
        /// returned: empty or malformed XML gives an empty map, and a duplicate name or a missing
        /// attribute stops at that element.
        /// </summary>
        public Dictionary<string, string> GetCustomProperties()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // a booking's settings document is read as it is; inner XML read back from a playlist
                // file may hold several param elements side by side: give them one root
                doc.LoadXml(CustomBookingData.StartsWith("<?xml") ? CustomBookingData : "<root>" + CustomBookingData + "</root>");

                XmlNodeList nodeList = doc.SelectNodes("//param");

                foreach (XmlNode node in nodeList)
                {
                    d.Add(node.Attributes["name"].Value, node.Attributes["value"].Value);
                }
            }
            catch
            {

            }
            return d;
        }

        /// <summary>
        /// Works like GetCustomProperties but reads CustomFileData.
        /// </summary>
        public Dictionary<string, string> GetCustomFileProperties()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(CustomFileData.StartsWith("<?xml") ? CustomFileData : "<root>" + CustomFileData + "</root>");

                XmlNodeList nodeList = doc.SelectNodes("//param");

                foreach (XmlNode node in nodeList)
                {
                    d.Add(node.Attributes["name"].Value, node.Attributes["value"].Value);
                }
            }
            catch
            {

            }
            return d;
        }


        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }

        }


        [PrintToDebug]
        public TimeSpan Duration
        {
            get
            {
                return duration;
            }
            set
            {
                duration = value;
            }

        }

        /// <summary>
        /// Filled only through its setter; none of the constructors set it.
        /// </summary>
        [PrintToDebug]
        public TimeSpan OriginalDuration { get; set; }
       

        [PrintToDebug]
        public long Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }

        }

        [PrintToDebug]
        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }


        }

        [PrintToDebug]
        public string Extension
        {
            get
            {
                return extension;
            }
            set
            {
                extension = value;
            }

        }

        [PrintToDebug]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }

        }


        [PrintToDebug]
        public string OrgName { get; set; }


        [PrintToDebug]
        public string FileURL
        {
            get
            {
                return fileUrl;
            }
            set
            {
                fileUrl = value;
            }

        }

        [PrintToDebug]
        public DateTime LastWriteTime
        {
            get
            {
                return lastWriteTime;
            }
            set
            {
                lastWriteTime = value;
            }

        }

        public FILE_TYPES FileTypes
        {
            get
            {
                return fileType;
            }
            set
            {
                fileType = value;
            }

        }

        public string MediaType
        {
            get
            {
                return mediaType;
            }
            set
            {
                mediaType = value;
            }
        }

        public string MediaEncoding
        {
            get
            {
                return mediaEnconding;
            }
            set
            {
                mediaEnconding = value;
            }
        }

        /// <summary>
        /// Once true it stays true. While false, each read checks the disk again at FileURL, which
        /// must then be non-null or FileInfo throws.
        /// </summary>
        [PrintToDebug]
        public bool Ready
        {
            get
            {
                if (!ready) 
                {
                    ready = new FileInfo(this.FileURL).Exists;
                }
                return ready;
            }
            set 
            {
                ready = value;
            }
        }


        /// <summary>
        /// Orders by Order ascending, so sorting puts Order 1 before Order 3; any argument that is
        /// not a MediaFile, null included, throws.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj is MediaFile)
                return Order.CompareTo(((MediaFile)obj).Order);
            throw new Exception("Wrong type");

        }

        /// <summary>
        /// False when the item was loaded with a non-zero itemid.
        /// </summary>
        public bool IsOriginal { get; set; }
        public bool Mute { get; set; }
        public string Identifier { get; set; }

        /// <summary>
        /// Concatenates Identifier and both custom data strings, so "17" with empty data gives
        /// "17".
        /// </summary>
        public override string ToString()
        {
            return Identifier+CustomBookingData+CustomFileData;
        }
    }
}
