using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    // The media types that the server sends as kinds of MediaItemDTO, with no members of their own.

    [DataContract]
    public class BackgroundMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class FlashMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class HtmlWidgetMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class ImageMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class PdfMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class UrlMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class VideoStreamMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class FolderMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class Office2007MediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class RssMediaItemDTO : MediaItemDTO { }
}
