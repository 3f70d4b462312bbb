/*
 * Event data carrying a client's name as a string, read-only after construction.
 */
namespace LORSADEX.IPComm.Events
{
    using System;

	public class RegisterClientEventArgs : EventArgs
	{
		private string m_client;

		public string Client
		{
			get
			{
				return m_client;
			}
		}

		public RegisterClientEventArgs(string client)
		{
			m_client = client;
		}
	}
}
