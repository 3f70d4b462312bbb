/*
 * Declares a single method, RunModule, that takes a playlist entry and returns nothing.
 */
using LORSADEX.Definitions;

namespace LORSADEX.Modules
{
    public interface IRunModule
    {
        void RunModule(IPlayListEntry entry);
    }
}
