/*
 * Event data carrying the playlist entry to load, exposed read-only through Data after
 * construction.
 */
namespace LORSADEX.IPComm.Events
{
	using System;
    using Definitions;

	public class LoadEventArgs : EventArgs
	{
		private IPlayListEntry m_entry;

		public IPlayListEntry Data
		{
			get
			{
				return m_entry;
			}
		}


		public LoadEventArgs(IPlayListEntry entry)
		{
			m_entry = entry;
		}
	}
}
