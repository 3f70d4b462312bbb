/*
 * Declares a single method, PostRunModule, that takes a playlist entry and returns nothing.
 */
using LORSADEX.Definitions;

namespace LORSADEX.Modules
{
    public interface IPostRunModule
    {
        void PostRunModule(IPlayListEntry entry);
    }
}
