/*
 * Carries an IPC event's type, source process handle and message text, either taken from
 * ClientEventArgs or passed in directly. All three values are settable properties.
 */
using LORSADEX.IPComm;
using LORSADEX.IPComm.Events;
using System;

namespace Player.src.Core.Viewer
{
    class ViewerMessage
    {
        /// <summary>
        /// The three values are read from the event arguments once, so later changes to those
        /// arguments do not show here.
        /// </summary>
        public ViewerMessage(ClientEventArgs args)
        {
            this.EventType = args.MessageType;
            this.Process = args.Process;
            this.Message = args.Message;
        }

        public ViewerMessage(EVENT_TYPE type, IntPtr process, String message)
        {
            this.EventType = type;
            this.Process = process;
            this.Message = message;
        }

        public EVENT_TYPE EventType
        {
            get;
            set;
        }

        public IntPtr Process
        {
            get;
            set;
        }

        public String Message
        {
            get;
            set;
        }
    }
}
