/*
 * Event data carrying the name of a player to register, read-only after construction.
 */
namespace LORSADEX.IPComm.Events
{
    using System;

	public class RegisterPlayerEventArgs : EventArgs
	{
		private string m_name;

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public RegisterPlayerEventArgs(string name)
		{
			m_name = name;
		}
	}
}
