/*
 * Holds the names of the system tags as static strings shared by every caller; the instance
 * constructor adds nothing.
 */
namespace LorvoDex.Entities.Types
{
    public class SysTags
    {
        public SysTags()
        {
        }
        public static string SysTag_TempMedia = "SYS_TEMP_MEDIA";
        public static string SysTag_ChannelFolder = "SYS_CHANNEL_FOLDER";
        public static string SysTag_ReadOnly = "SYS_READ_ONLY";
        public static string SysTag_TickerText = "SYS_TICKER_TEXT";
        public static string SysTag_Private = "SYS_PRIVATE";
    }
}
