/*
 * Viewer handler initialised by its base, then named with the shared identifier.
 */
using System.Xml;

using LORSADEX.Plugins;

namespace ImagePlugin
{
    public class RemoteHandler : GenericViewerHandler
    {
        public override void Init(XmlDocument data)
        {
            base.Init(data);
            // Runs after base.Init, so this name prevails.
            this.Name = Constants.Identifier;
        }
    }
}
