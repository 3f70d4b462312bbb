/*
 * Full site theme contract: ID, name, an optional logo image, a settings string and the shared
 * detail block. Settings is kept as raw text and turned into a BaseSettings object only on demand.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class SiteThemeDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public Int32 ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public String Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public MediaItemDTO LogoImage { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public String Settings { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        public SiteThemeDetailDTO() { }
        public SiteThemeDetailDTO(Int32 id) { ID = id; }
        public SiteThemeDetailDTO(Int32 id, String name, MediaItemDTO logoImage, String settings, BaseDetailDTO baseDetail) { ID = id; Name = name; LogoImage = logoImage; Settings = settings; BaseDetail = baseDetail; }

        /// <summary>
        /// Builds a new BaseSettings from the current string on every call, so edits to the
        /// returned object are not written back to Settings.
        /// </summary>
        public BaseSettings GetSettings() { return new BaseSettings(Settings); }
    }
}
