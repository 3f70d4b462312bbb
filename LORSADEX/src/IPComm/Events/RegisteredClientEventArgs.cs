/*
 * Event data carrying the IServerClientMethods object of a registered client, read-only after
 * construction.
 */
namespace LORSADEX.IPComm.Events
{
    using System;

	public class RegisteredClientEventArgs : EventArgs
	{

		private IServerClientMethods c;

		public IServerClientMethods Client
		{
			get
			{
				return c;
			}
		}

		public RegisteredClientEventArgs(IServerClientMethods client)
		{
			c = client;
		}
	}
}
