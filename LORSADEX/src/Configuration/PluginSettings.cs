/*
 * Names the PluginSettings configuration section after its class and adds no settings of its own.
 */
using SolriTro.Configuration;
using System.Drawing.Imaging;

namespace LORSADEX.Configuration
{
    public class PluginSettings : ConfigBaseSection
    {
        public override string SectionName
        {
            get { return typeof(PluginSettings).Name; }
        }

        
    }
}
