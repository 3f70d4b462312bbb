/*
 * Event data carrying a string payload from the server, read-only after construction.
 */
namespace LORSADEX.IPComm.Events
{
	using System;

	public class ServerEventArgs : EventArgs
	{
		private string m_data;

		public string Data
		{
			get
			{
				return m_data;
			}
		}

        public ServerEventArgs(string data)
		{
			m_data = data;
		}
	}
}
