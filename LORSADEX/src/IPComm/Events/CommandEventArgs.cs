/*
 * Event data wrapping one IPC message that carries a command for a handler.
 */
namespace LORSADEX.IPComm.Events
{
    using System;


	public class CommandEventArgs : EventArgs
	{

		public IIpcMessage Command {get;set;}

        public CommandEventArgs(IIpcMessage command)
        {
            Command = command;
        }
	}
}
