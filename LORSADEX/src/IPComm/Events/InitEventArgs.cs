/*
 * Event data carrying the region display settings for initialisation, read-only through Data after
 * construction.
 */
namespace LORSADEX.IPComm.Events
{
    using System;
    using Definitions;

	public class InitEventArgs : EventArgs
	{
		IRegionDisplaySettings m_settings;

		public IRegionDisplaySettings Data
		{
			get
			{
				return m_settings;
			}
		}

		public InitEventArgs(IRegionDisplaySettings settings)
		{
			m_settings = settings;
		}
	}
}
