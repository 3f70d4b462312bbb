/*
 * Names the configuration values that IConfigSettings can look up by key.
 */
namespace LORSADEX.Configuration
{
    public enum CONFIG_PARAMS
    {
        Web_Sampling_Time,
        /// <summary>
        /// Time between refresh on feed items
        /// </summary>
        Feed_Refresh,
        IntervalResize,
        IntervalResizePermanante,
    }
}
