using LORSADEX.Plugins;

namespace Player.src.Definitions.Model
{
    /// <summary>
    /// An item the player is playing: the viewer that shows it
    /// </summary>
    public class PlayItem
    {
        public PlayItem(IViewerRemote remote)
        {
            Remote = remote;
        }

        public IViewerRemote Remote { get; private set; }
    }
}
