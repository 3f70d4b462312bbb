/*
 * Shared plug-in identifier and default-active flag, both mutable static fields.
 */
namespace ImagePlugin
{
    public class Constants
    {
        public static string Identifier = "ImagePlugin";
        public static bool DefaultActive = true;
    }
}
