/*
 * Defines enumerations for item progress, region roles and viewer health; members take implicit
 * values counting up from zero.
 */
namespace LORSADEX.Definitions
{
    public enum ITEM_STATUS
    {
        WAIT, STARTING, RUNNING, FAILED, FINISHED
    }

    public enum REGION_TYPES
    {
        Unknown,
        Primary,
        Dependent,
        None,
        Background
    }

    public enum VIEWER_STATUS
    {
        OK, FAILED
    }
}
