using System;
using System.Runtime.Serialization;

using System.Drawing;

using System.Xml.Serialization;
using System.IO;

namespace LorvoDex.Entities
{
    /// <summary>
    /// The base class for other media types
    /// </summary>
    [DataContract]
    [KnownType(typeof(BackgroundMediaItemDTO))]
    [KnownType(typeof(FlashMediaItemDTO))]
    [KnownType(typeof(HtmlWidgetMediaItemDTO))]
    [KnownType(typeof(ImageMediaItemDTO))]
    [KnownType(typeof(PdfMediaItemDTO))]
    [KnownType(typeof(SoundMediaItemDTO))]
    [KnownType(typeof(UrlMediaItemDTO))]
    [KnownType(typeof(VideoMediaItemDTO))]
    [KnownType(typeof(VideoStreamMediaItemDTO))]
    [KnownType(typeof(FolderMediaItemDTO))]
    [KnownType(typeof(Office2007MediaItemDTO))]
    [KnownType(typeof(RssMediaItemDTO))]

    public class MediaItemDTO
    {
        [DataMember(IsRequired = true, Order = 1)]
        public int ID
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 2)]
        public string Name
        {
            get;
            set;
        }
        [DataMember(IsRequired = false, Order = 3)]
        public long Size
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 4)]
        public TimeSpan Length
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 4)]
        public bool IsOriginal
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 5)]
        public MediaTypeDTO MediaType
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 7)]
        public DateTime ModifiedDate
        {
            get;
            set;
        }
        [DataMember(IsRequired = false, Order = 8)]
        public string Path
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 10)]
        public string Extension
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 11)]
        public DateTime? CreatedDate
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 12)]
        public string DisplayName
        {
            get;
            set;
        }
        [DataMember(IsRequired = false, Order = 13)]
        public BaseDetailDTO BaseDetail
        {
            get;
            set;
        }

        [DataMember(IsRequired = false, Order = 14)]
        public int Width
        {
            get;
            set;
        }
        [DataMember(IsRequired = false, Order = 15)]
        public int Height
        {
            get;
            set;
        }

        [DataMember(IsRequired = false, Order = 16)]
        public string UpgradeIdentifier
        {
            get;
            set;
        }

        [DataMember(IsRequired = false, Order = 17)]
        public string Settings
        {
            get;
            set;
        }

        [DataMember(IsRequired = false, Order = 18)]
        public MediaStatuses MediaStatus
        {
            get;
            set;
        }

        public MediaItemDTO()
        {
        }

        public MediaItemDTO(int Id, string Name, long Size, TimeSpan Length, bool IsOriginal, MediaTypeDTO MediaType, DateTime ModifiedDate, string Path, string Extension, DateTime? CreatedDate, string DisplayName, BaseDetailDTO BaseDetail, int Width, int Height, string UpgradeIdentifier, string Settings, MediaStatuses MediaStatus)
        {
            this.ID = Id;
            this.Name = Name;
            this.Size = Size;
            this.Length = Length;
            this.IsOriginal = IsOriginal;
            this.MediaType = MediaType;
            this.ModifiedDate = ModifiedDate;
            this.Path = Path;
            this.Extension = Extension;
            this.CreatedDate = CreatedDate;
            this.DisplayName = DisplayName;
            this.BaseDetail = BaseDetail;
            this.Width = Width;
            this.Height = Height;
            this.UpgradeIdentifier = UpgradeIdentifier;
            this.Settings = Settings;
            this.MediaStatus = MediaStatus;
        }
    }
}
