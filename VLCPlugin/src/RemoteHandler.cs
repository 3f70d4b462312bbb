/*
 * Viewer handler that takes the shared identifier as its name after base initialisation. After
 * base configuration, it queries a fixed set of player settings, each with its default.
 */
using System.Xml;
using LORSADEX.Plugins;
using SolriTro.Configuration;
using LORSADEX.Configuration;
using SolriTro;

namespace VLCPlugin
{
    public class RemoteHandler : GenericViewerHandler
    {
        public override void Init(XmlDocument data)
        {
            base.Init(data);
            // This is set after base.Init, so it replaces any name the base assigned.
            Name = Constants.Identifier;
        }
        public override void Configuration(IPlayerConfiguration conf)
        {
            base.Configuration(conf);	// base handling of attrs

            this.configSettings.GetValue("VLCPath", "");
            this.configSettings.GetValue("UseHardwareAcceleration", "True");
            this.configSettings.GetValue("PreLoadMovie", "False");
            this.configSettings.GetValue("VLCProxyUrl", "");
            this.configSettings.GetValue("VLCUserAgent", "");
            this.configSettings.GetValue("HideBlackBorders", "True");
        }
    }
}
