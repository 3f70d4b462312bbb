/*
 * Holds request options for feed fetching in a configuration section; each value is read with a
 * built-in default and written back as a string.
 */
using System;
using SolriTro.Configuration;

namespace LORSADEX.Configuration
{
	public class FeedManagerSettings : ConfigBaseSection		
	{
		public override string SectionName
		{
			get {return typeof(FeedManagerSettings).Name;}
		}

		public string AuthenticationLevel
		{
			get {return base.GetValue("AuthenticationLevel", "MutualAuthRequested");}
			set {base.SetValue("AuthenticationLevel", value);}
		}

		public string Credentials
		{
			get {return base.GetValue("Credentials", "DefaultNetworkCredentials");}
			set {base.SetValue("Credentials", value);}
		}

		public TimeSpan RequestTimeout
		{
			// The default text parses as one minute, and TimeSpan.ToString writes a form that
			// TimeSpan.Parse reads back.
			get {return TimeSpan.Parse(base.GetValue("RequestTimeout", "0.00:01:00"));}
			set {base.SetValue("RequestTimeout", value.ToString());}
		}
		
		public bool ForceNoCache
		{
			// bool.Parse accepts the "True"/"False" text that bool.ToString writes and throws on
			// "1" or other text.
			get {return bool.Parse(base.GetValue("ForceNoCache", "True"));}
			set {base.SetValue("ForceNoCache", value.ToString());}
		}

		public string RssUserAgent
		{
			get {return base.GetValue("RssUserAgent", 
                "Mozilla/5.0 (Windows; U; Windows NT 5.0; en-US; rv:1.7.12) Gecko/20050915 Firefox/1.0.7");}
			set {base.SetValue("RssUserAgent", value.ToString());}
		}
	}
}
