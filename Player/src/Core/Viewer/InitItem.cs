/*
 * Tracks a viewer remote through initialization and loading, with a deadline that TimedOut reports
 * once it has passed. The constructor starts the init deadline. Load sends the entry to the
 * remote, restarts the deadline with the load timeout and moves State to LOAD.
 */
using LORSADEX.Definitions;
using LORSADEX.Plugins;
using Player.src.Definitions;
using System;

namespace Player.src.Core.Viewer
{
    public class InitItem
    {
        public IViewerRemote Remote;
        public IRegion Region;
        public IPlayListEntry Entry;
        private DateTime lastAction;
        public InitState State;

        public InitItem(IViewerRemote remote, IRegion region, IPlayListEntry entry, InitState state)
        {
            Remote = remote;
            Region = region;
            Entry = entry;
            State = state;
            try
            {
                // If reading the configured timeout throws, the constant fallback of 10 seconds is
                // used. Load falls back the same way to 20 seconds.
                lastAction = DateTime.Now.AddSeconds(LORSADEX.Core.Managers.Configuration.PlayerSettings.VInitTimeout);
            }
            catch
            {
                lastAction = DateTime.Now.AddSeconds(Constants.VInit_Timeout);
            }
        }
        
        public void Load()
        {
            Remote.Load(Entry);
            try
            {
                lastAction = DateTime.Now.AddSeconds(LORSADEX.Core.Managers.Configuration.PlayerSettings.VLoadTimeout);
            }
            catch
            {
                lastAction = DateTime.Now.AddSeconds(Constants.VLoad_Timeout);
            }
            State = InitState.LOAD;
        }

        public Boolean TimedOut
        {
            get
            {
                // Example: an item built at time t with a 10-second timeout reports true from t+10
                // s onward.
                return DateTime.Now >= lastAction;
            }
        }
    }
}
