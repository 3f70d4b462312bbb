/*
 * Holds the plugin's identifier string and default active flag as shared static fields.
 */
namespace CEFPlugin
{
    public class Constants
    {
        public static string Identifier = "CEFPlugin";
        public static bool DefaultActive = true;
    }
}
