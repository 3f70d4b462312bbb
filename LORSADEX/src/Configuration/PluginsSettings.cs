/*
 * Defines a configuration section named after its class, holding one plugins key. The key is read
 * as text, with "*" as the fallback when it is missing.
 */
using SolriTro.Configuration;

namespace LORSADEX.Configuration
{
    public class PluginsSettings : ConfigBaseSection
    {
        public override string SectionName
        {
            get { return typeof(PluginsSettings).Name; }
        }

        public string Plugins
        {
            get
            {
                return GetValue("plugins", "*");
            }
            set
            {
                SetValue("plugins", value);
            }
        }
    }
}
