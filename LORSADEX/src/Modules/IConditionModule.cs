/*
 * Declares a check that decides, from a playlist entry, whether a condition holds.
 */
namespace LORSADEX.Modules
{
    using LORSADEX.Definitions;

    public interface IConditionModule
    {
        bool CheckCondition(IPlayListEntry entry);
    }
}
