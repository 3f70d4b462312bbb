/*
 * Stores the configuration file's format version, which PlayerConfigurationBase.Load reads to
 * choose between loading and migrating.
 */
using SolriTro.Configuration;

namespace LORSADEX.Configuration
{
	public class VersionSettings : ConfigBaseSection
	{        
		public int CurrentVersion 
		{
			// A missing value reads as 90, which Load treats as an old file to upgrade.
			get {return int.Parse(base.GetValue("CurrentVersion", "90"));}
			set {base.SetValue("CurrentVersion", value.ToString());}
		}
        public VersionSettings() : base() { }

        public override string SectionName
        {
            get
            {
                return typeof(VersionSettings).Name;
            }
        }
	}
}
