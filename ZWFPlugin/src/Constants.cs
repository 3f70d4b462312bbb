/*
 * Two public static fields holding a string identifier and a boolean default.
 */
namespace ZWFPlugin
{    
    public class Constants
    {
        /// <summary>
        /// Neither field is readonly, so any code can reassign it at runtime.
        /// </summary>
        public static string Identifier = "ContentPackage";              
        public static bool DefaultActive = true;              
    }
}
