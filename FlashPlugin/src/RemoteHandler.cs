/*
 * Supplies a viewer handler that reuses the generic viewer setup, then takes the shared identifier
 * as its name.
 */
using System;
using System.Xml;
using LORSADEX;
using LORSADEX.Plugins;

namespace FlashPlugin
{
	public class Constants
	{
		public static String Identifier = "Flash";
		public static Boolean DefaultActive = true;
	}

	public class RemoteHandler : GenericViewerHandler
	{
		public override void Init(XmlDocument data)
		{
			base.Init(data);
			// Assigned after base.Init, so this identifier is the name in place when Init returns.
			Name = Constants.Identifier;
		}
	}
}
