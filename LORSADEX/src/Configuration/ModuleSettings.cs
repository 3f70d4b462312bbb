/*
 * A configuration section with nothing beyond the base, named after its class.
 */
using SolriTro.Configuration;

namespace LORSADEX.Configuration
{
	public class ModuleSettings : ConfigBaseSection
	{		
		public override string SectionName
		{
			get {return typeof(ModuleSettings).Name;}
		}

	}
}
