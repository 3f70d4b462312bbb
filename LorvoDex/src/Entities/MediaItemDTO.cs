/*
 * Describes a media item as a data contract that a DataContractSerializer can write and read. The
 * KnownType attributes let a member typed as this base class carry any of the listed derived media
 * types and come back as that derived type. The Folders list is the serialized form of the item's
 * folder. The Folder property exposes it as a single value and keeps the list at zero or one
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// The base class for other media types
    /// </summary>
    [KnownType(typeof (TickerTextMediaItemDTO))]
    [KnownType(typeof (VideoMediaItemDTO))]
    [KnownType(typeof (SoundMediaItemDTO))]
    [KnownType(typeof(BackgroundMediaItemDTO))]
    [KnownType(typeof(FlashMediaItemDTO))]
    [KnownType(typeof(HtmlWidgetMediaItemDTO))]
    [KnownType(typeof(ImageMediaItemDTO))]
    [KnownType(typeof(PdfMediaItemDTO))]
    [KnownType(typeof(UrlMediaItemDTO))]
    [KnownType(typeof(VideoStreamMediaItemDTO))]
    [KnownType(typeof(FolderMediaItemDTO))]
    [KnownType(typeof(Office2007MediaItemDTO))]
    [KnownType(typeof(RssMediaItemDTO))]
    [DataContract]
    public class MediaItemDTO : IDetailDTO
    {
        /// <summary>
        /// Only ID is required, so deserialization fails when it is missing. Every other member may
        /// be absent and then keeps its default. The Order values fix the sequence of elements in
        /// the serialized form.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public long Size { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public TimeSpan Length { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public bool IsOriginal { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public MediaTypeDTO MediaType { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public DateTime ModifiedDate { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public string Path { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public string Extension { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public UserDTO CreatedBy { get; set; }

        /// <summary>
        /// This member is private but still serialized because it carries DataMember. The Folder
        /// property wraps it, and the data contract does not include Folder itself.
        /// </summary>
        [DataMember(Order = 12, IsRequired = false)]
        private List<FolderItemDTO> Folders { get; set; }

        /// <summary>
        /// Presents the first entry of Folders as the item's folder. If incoming data holds several
        /// folders, only the first one is visible here.
        /// </summary>
        public FolderItemDTO Folder
        {
            // Returns null for both a null list and an empty list, so callers cannot tell the two
            // apart.
            get
            {
                if (Folders != null && Folders.Count > 0)
                {
                    return Folders[0];
                }
                return null;
            }
            set
            {
                // Deserialization does not run the constructors, so Folders can be null when the
                // data lacked it. The list is created here before use.
                if (Folders == null)
                {
                    Folders = new List<FolderItemDTO>();
                }
                // Assigning null clears the list, so the item has no folder and the getter returns
                // null.
                if (value == null)
                {
                    Folders.Clear();
                    return;
                }
                // Clearing before adding makes each assignment replace the folder rather than add
                // another one.
                Folders.Clear();
                Folders.Add(value);
            }
        }

        [DataMember(Order = 14, IsRequired = false)]
        public DateTime CreatedDate { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public string DisplayName { get; set; }

        [DataMember(Order = 16, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order = 17, IsRequired = false)]
        public int Width { get; set; }

        [DataMember(Order = 18, IsRequired = false)]
        public int Height { get; set; }

        [DataMember(Order = 19, IsRequired = false)]
        public string UpgradeIdentifier { get; set; }

        [DataMember(Order = 20, IsRequired = false)]
        public string Settings { get; set; }

        [DataMember(Order = 21, IsRequired = false)]
        public MediaStatuses MediaStatus { get; set; }

        /// <summary>
        /// Starts Folders as an empty list, so a newly constructed item reports no folder instead
        /// of holding a null list.
        /// </summary>
        public MediaItemDTO()
        {
            Folders = new List<FolderItemDTO>();
        }

        public MediaItemDTO(int Id)
            : this()
        {
            ID = Id;
        }

        /// <summary>
        /// Sets every data member except CreatedBy and Folder, which callers assign afterwards.
        /// </summary>
        public MediaItemDTO(int Id, string Name, long Size, TimeSpan Length, bool IsOriginal, MediaTypeDTO MediaType, DateTime ModifiedDate,
            string Path, string Extension,  
            DateTime? CreatedDate, string DisplayName, BaseDetailDTO BaseDetail, int Width, int Height,
            string UpgradeIdentifier, string Settings, MediaStatuses MediaStatus)
            : this()
        {
            ID = Id;
            // The parameters share the property names, so the assignments need the this qualifier.
            // ID is the exception because its parameter is Id.
            this.Name = Name;
            this.Size = Size;
            this.Length = Length;
            this.IsOriginal = IsOriginal;
            this.MediaType = MediaType;
            this.ModifiedDate = ModifiedDate;
            this.Path = Path;
            this.Extension = Extension;
            Folders = new List<FolderItemDTO>();
            // A null CreatedDate is stored as DateTime.MinValue because the property itself cannot
            // hold null.
            this.CreatedDate = CreatedDate.HasValue ? CreatedDate.Value : DateTime.MinValue;
            this.DisplayName = DisplayName;
            this.BaseDetail = BaseDetail;
            this.Width = Width;
            this.Height = Height;
            this.UpgradeIdentifier = UpgradeIdentifier;
            this.Settings = Settings;
            this.MediaStatus = MediaStatus;
        }

        /// <summary>
        /// Builds a multi-line text dump with one "- Name: value" line per field. Null strings
        /// concatenate as empty text.
        /// </summary>
        public override string ToString()
        {
            string strMediaItem = "MediaItem: " + ID + Environment.NewLine;
            strMediaItem += "- Name: " + Name + Environment.NewLine;
            strMediaItem += "- Size: " + Size + Environment.NewLine;
            strMediaItem += "- Length: " + Length + Environment.NewLine;
            strMediaItem += "- IsOriginal: " + IsOriginal + Environment.NewLine;
            // The MediaType line and the Identifier line are written only when their objects are
            // set, which avoids dereferencing null.
            if (MediaType != null)
            {
                strMediaItem += "- MediaType: " + MediaType.MediaCode + Environment.NewLine;
            }
            strMediaItem += "- ModifiedDate: " + ModifiedDate + Environment.NewLine;
            strMediaItem += "- Path: " + Path + Environment.NewLine;
            strMediaItem += "- Extension: " + Extension + Environment.NewLine;
            strMediaItem += "- CreatedDate: " + CreatedDate + Environment.NewLine;
            if (BaseDetail != null)
            {
                strMediaItem += "- Identifier: " + BaseDetail.Identifier + Environment.NewLine;
            }

            return strMediaItem;
        }
    }
}
