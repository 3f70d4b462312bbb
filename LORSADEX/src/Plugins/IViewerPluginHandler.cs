/*
 * Declares a viewer plugin's entry points. It is set up from an XML document, a working directory,
 * player configuration and an IPC server. It reports its supported and test media and creates and
 * destroys viewer remotes. It also extracts feeds from an entry and converts a media file,
 * returning the conversion details. Maintain, Start and Stop control the plugin, and it exposes
 * its thread.
 */
using LORSADEX.Definitions;
using LORSADEX.Configuration;
using LORSADEX.IPComm;

namespace LORSADEX.Plugins
{
    using System.IO;
    using System.Xml;
    using System.Threading;

    public interface IViewerPluginHandler
    {
        void Init(XmlDocument data);
        DirectoryInfo WorkingDirectory { get; set; }

        void Configuration(IPlayerConfiguration conf);
        void IpcServer(IServer server);
        string GetViewerType();
        string Name { get; set; }
        string AssemblyFileName { get; set; }
        string AboutPage { get; set; }
        string Version { get; }
        string ProcessDirectory { get; }
        Thread Thread { get; }

        ISupportedMedia[] SupportedMedia();
        bool SupportsMedia(string media);
        bool SupportsFileType(string fileType);
        ITestMedia[] TestMedia();
        IViewerRemote CreateViewer(bool topLayer);
        IFeed[] ExtractFeeds(IPlayListEntry entry);
        void DestroyViewer(IViewerRemote remote);
        void Destroy(System.IntPtr process);
        IConvertInfo ConvertMedia(IMediaFile mediaFile);
        void Maintain();
        void Start();
        void Stop();
    }
}
