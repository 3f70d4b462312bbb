/*
 * Event data holding one ServerEventObject, stored exactly as the constructor receives it.
 */
using System;

namespace LORSADEX.IPComm.Events
{
    public class ClientLogArgs : EventArgs
    {
        public ClientLogArgs(ServerEventObject message)
        {
            Message = message;
        }

        /// <summary>
        /// The public setter allows replacement after construction.
        /// </summary>
        public ServerEventObject Message { get; set; }
    }
}
