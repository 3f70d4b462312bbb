/*
 * Plays the layout and the playlist that the coordinator builds from the server's data.
 */
using LORSADEX.Definitions;

namespace LORSADEX.Core
{
    public interface IPlayListManager
    {
        void AddNewPlayList(PlayList playList);

        void AddNewLayout(PlayerLayout layout);
    }
}
