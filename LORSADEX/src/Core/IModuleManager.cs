/*
 * Loads add-on modules with a hook into player activity, starts and stops them, and passes them
 * data tagged with its type. It also runs condition modules against a playlist entry and returns a
 * bool.
 */
using LORSADEX.Configuration;
using LORSADEX.Definitions;

namespace LORSADEX.Core
{
    public interface IModuleManager
    {
        bool LoadModules(IPlayerConfiguration conf, IPlayerActivityHook pHook);

        bool RunConditionModules(IPlayListEntry entry);

        void StartModules();

        void StopModules();

        void SendDataToModules(object data, System.Type dataType);
    }
}
