/*
 * Shared static settings: the plugin's identifier and its default active state.
 */
namespace VLCPlugin
{
    public class Constants
    {
        static public string Identifier = "VLCPlugin";
        /// <summary>
        /// Not const, so code elsewhere can reassign it at runtime.
        /// </summary>
        static public bool DefaultActive = true;
    }
}
