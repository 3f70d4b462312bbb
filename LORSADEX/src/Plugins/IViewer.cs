/*
 * Declares a viewer's operations: naming, setup with a coordinator and display settings, loading
 * an entry, playback control and cleanup. PlayDone, LoadWaitDone and NoError report progress as
 * booleans, which suits polling.
 */
using System;
using LORSADEX.Definitions;
using System.Drawing;

namespace LORSADEX.Plugins
{
    public interface IViewer
    {
        void SetName(string name);
        void Init(ViewerCoordinator coordinator);
        void CloseWindow();
        void Cleanup();
        void InitViewer(IRegionDisplaySettings settings);
        void LoadEntry(IPlayListEntry entry);
        void StartPlayBack();
        void StopPlayBack();
        bool NoError { get; }
        bool PlayDone();
        bool LoadWaitDone();
        TimeSpan Duration { get; }
        IViewerPluginHandler GetHandler();
        void Clean(Point position);
        void BringToFront();
        string Identifier { get; }
    }
}
