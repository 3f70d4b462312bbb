/*
 * Event data for a client message: the process handle is fixed at construction, while the message
 * text and its event type stay settable.
 */
namespace LORSADEX.IPComm.Events
{
    using System;

	public class ClientEventArgs : EventArgs
	{
		private IntPtr p;

		public IntPtr Process
		{
			get
			{
				return p;
			}
		}

		public string Message {get;set;}

		public EVENT_TYPE MessageType {get;set;}

		public ClientEventArgs(IntPtr process, EVENT_TYPE mType, string message)
		{
			p = process;
			MessageType = mType;
			Message = message;
		}

	}
}
