/*
 * Shared plug-in identifier and default-inactive flag, both mutable static fields.
 */
using LORSADEX;

namespace VideoPlugin
{
    public class Constants
    {
        public static string Identifier = "VideoPlugin";
        public static bool DefaultActive = false;
    }
}
