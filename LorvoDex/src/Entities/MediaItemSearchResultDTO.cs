/*
 * Summarises one media item in search results as a data contract: ID, display name, read-only
 * flag, media type, media code and size are all required, and width and height are optional. The
 * constructors give an empty result, an ID-only one or a full one.
 */
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class MediaItemSearchResultDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string DisplayName { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public bool IsReadOnly { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public MediaTypes MediaType { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string MediaCode { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public long Size { get; set; }

        /// <summary>
        /// Order jumps from 6 to 17; only relative order counts, so Width and Height are still
        /// written after Size.
        /// </summary>
        [DataMember(Order = 17, IsRequired = false)]
        public int Width { get; set; }

        [DataMember(Order = 18, IsRequired = false)]
        public int Height { get; set; }

        public MediaItemSearchResultDTO()
        {
        }

        public MediaItemSearchResultDTO(int Id)
        {
            ID = Id;
        }

        /// <summary>
        /// Most parameters share the property names and need this.; Id and mediaCode differ in case
        /// and need none.
        /// </summary>
        public MediaItemSearchResultDTO(int Id,
                                        string DisplayName, bool IsReadOnly, MediaTypes MediaType, string mediaCode, long Size, int Width, int Height)
        {
            ID = Id;
            this.DisplayName = DisplayName;
            this.IsReadOnly = IsReadOnly;
            this.MediaType = MediaType;
            this.MediaCode = mediaCode;
            this.Size = Size;
            this.Width = Width;
            this.Height = Height;
        }
    }
}
