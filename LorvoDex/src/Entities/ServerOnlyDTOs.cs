using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    // Types that the publisher, admin and media-server contracts name in their signatures;
    // the player and the importers never read their members.

    [DataContract]
    public class RevisionItemDTO { }

    [DataContract]
    public class DataSourceDTO { }

    [DataContract]
    public class DataSourceItemDTO { }

    [DataContract]
    public class DataSourceDetailDTO { }

    [DataContract]
    public class MediaServerPluginDTO { }

    [DataContract]
    public class TriggerDetailDTO { }

    [DataContract]
    public class TriggerViewItemDTO { }

    [DataContract]
    public class TriggerViewDetailDTO { }

    [DataContract]
    public class StatisticWidgetDetailDTO { }
}
