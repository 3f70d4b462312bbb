/*
 * Exposes the config section named after this class, with string lookup by key or by CONFIG_PARAMS
 * member name; the constructor queries three keys with fallback values and discards the results.
 */
using SolriTro.Configuration;
using LORSADEX.Configuration;

namespace Player.src.Configuration
{
    public class ConfigurationSettings : ConfigBaseSection, IConfigSettings
    {

        public ConfigurationSettings()
        {
            GetValue(CONFIG_PARAMS.IntervalResize.ToString(), "10");
            GetValue(CONFIG_PARAMS.IntervalResizePermanante.ToString(), "300");
            GetValue(CONFIG_PARAMS.Feed_Refresh.ToString(), "300");
        }

        public string this[string name]
        {
            get
            {
                return GetValue(name);
            }
        }

        /// <summary>
        /// The enum member's name is the key, so renaming a CONFIG_PARAMS member changes which
        /// stored entry is read.
        /// </summary>
        public string this[CONFIG_PARAMS param]
        {
            get
            {
                return GetValue(param.ToString());
            }
        }

        public override string SectionName
        {
            get { return typeof(ConfigurationSettings).Name; }
        }
    }
}
