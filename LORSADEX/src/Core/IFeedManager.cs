/*
 * Registers a playlist entry together with the viewer handler that shows it, reporting success as
 * a bool, between Start and Stop.
 */
using LORSADEX.Definitions;
using LORSADEX.Plugins;

namespace LORSADEX.Core
{
    public interface IFeedManager
    {
        bool RegisterFeed(IPlayListEntry entry, IViewerPluginHandler handler);

        void Start();

        void Stop();
    }
}
