/*
 * Decides whether a file may be downloaded now: when delayed transfer is on, files at or above a
 * size threshold wait for a daily time window. The threshold and the window's start and end are
 * stored as strings and parsed on each read.
 */
using System;
using SolriTro.Configuration;

namespace LORSADEX.Configuration
{
	public class FileTransferSettings : ConfigBaseSection, IFileTransferSettings
	{
		public override string SectionName
		{
			get {return typeof(FileTransferSettings).Name;}
		}

		public bool UseDelayedFileTransfer
		{
			get {return bool.Parse(base.GetValue("UseDelayedFileTransfer", "False"));}
			set {base.SetValue("UseDelayedFileTransfer", value.ToString());}
		}

		public string FileSizeThreshold
		{
			get {return base.GetValue("FileSizeThreshold", "3000mb");}
			set {base.SetValue("FileSizeThreshold", value);}
		}

		public TimeSpan StartTime
		{
			get {return TimeSpan.Parse(base.GetValue("StartTime", "0.22:00:00"));}
			set {base.SetValue("StartTime", value.ToString());}
		}

		public TimeSpan EndTime
		{
			get {return TimeSpan.Parse(base.GetValue("EndTime", "0.06:00:00"));}
			set {base.SetValue("EndTime", value.ToString());}
		}


		/// <summary>
		/// Returns true when delay is off, when the size is below the threshold, or when the
		/// current time falls inside the window with both ends included.
		/// </summary>
		public bool DownloadFile(long size)
		{
			if (!UseDelayedFileTransfer)
			{
				return true;
            }

			long threshold = this.GetThreshold();

			if (size < threshold)
			{
				return true;
            }

			DateTime st = DateTime.Today.Add(this.StartTime);
			DateTime et = DateTime.Today.Add(this.EndTime);

			// a window past midnight began yesterday while today's end is still ahead
			if (this.EndTime < this.StartTime)
			{
				if (DateTime.Now <= et)
				{
					st = st.AddHours(-24);
				}
				else
				{
					// Once today's end has passed, the next window ends tomorrow. Example: with
					// start 22:00 and end 06:00, at 23:00 the window is 22:00 today to 06:00
					// tomorrow; at 03:00 the other branch gives 22:00 yesterday to 06:00 today.
					et = et.AddHours(24);
				}
            }

			if (st <= DateTime.Now && et >= DateTime.Now)
			{
				return true;
            }

			return false;
        }

		/// <summary>
		/// Upper-cases the text and converts it to bytes in binary multiples, so "3000mb" becomes
		/// 3000 * 1024 * 1024 = 3145728000. Text without a suffix is taken as bytes, and any other
		/// text makes long.Parse throw.
		/// </summary>
		private long GetThreshold()
		{
			string val = this.FileSizeThreshold.ToUpper();

			 if (val.EndsWith("MB"))
			 {
				 return long.Parse(val.Substring(0, val.IndexOf("MB"))) * 1024 * 1024;
             } else if (val.EndsWith("KB"))
             {
                 return long.Parse(val.Substring(0, val.IndexOf("KB"))) * 1024;
             }
             else if (val.EndsWith("GB"))
             {
                 return long.Parse(val.Substring(0, val.IndexOf("GB"))) * 1024 * 1024 * 1024;
             } else
             {
                return long.Parse(val);
             }
        }
	}
}
