/*
 * Loads viewer plugin handlers, kept by string key in Handlers, and finds the right one for a file
 * type, media type, viewer type or playlist entry. It also lists supported media, starts and stops
 * the handlers, and destroys a viewer by its remote object or process handle.
 */
using System;
using System.Collections.Generic;
using LORSADEX.Configuration;
using LORSADEX.Definitions;
using LORSADEX.Plugins;

namespace LORSADEX.Core
{
    public interface IViewerManager
    {
        void Destroy(IViewerRemote remote);
        
        void Destroy(IntPtr process);

        IViewerPluginHandler GetHandlerByFileType(string fileType);
        
        IViewerPluginHandler GetHandlerByMediaType(string mediaType);
        
        IViewerPluginHandler GetHandlerByPlayListEntry(IPlayListEntry entry);
        
        IViewerPluginHandler GetHandlerByViewerType(string viewerType);
        
        ISupportedMedia[] GetSupportedMedia();

        /// <summary>
        /// Loads all availables viewers
        /// </summary>
        /// <param name="filter">Define an CLSID which should be loaded; or use an empty string to load all</param>
        /// <returns></returns>
        bool LoadViewers(string filter);
        
        /// <summary>
        /// A SortedList keeps the handlers ordered by key, and each key maps to exactly one
        /// handler.
        /// </summary>
        SortedList<string, IViewerPluginHandler> Handlers { get; }

        bool LoadViewers();

        void StartViewerHandlers();
        
        void StopViewerHandlers();
    }
}
