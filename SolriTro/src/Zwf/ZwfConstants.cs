/*
 * Holds the name of the settings file read from an extracted package.
 */
namespace SolriTro.Zwf
{
    public class ZwfConstants
    {
        public static readonly string SettingsFileName = "settings.xml";
    }
}
