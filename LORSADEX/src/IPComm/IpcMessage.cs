/*
 * Holds one command sent between processes: a command type fixed at construction plus an optional
 * playlist entry, viewer settings and text, all settable afterwards.
 */
using LORSADEX.Definitions;
using Newtonsoft.Json;

namespace LORSADEX.IPComm
{
    /// <summary>
    /// Construct message object that can be serialized and sent
    /// </summary>
    public class IpcMessage : IIpcMessage
    {
        /// <summary>
        /// Only the command type is set here; the other properties stay null until assigned.
        /// </summary>
        public IpcMessage(IPComm.COMMAND_TYPE cType)
        {
            CommandType = cType;


        }

        #region IIpcMessage Members

        public IPComm.COMMAND_TYPE CommandType
        {
            get;
            set;
        }

        public IPlayListEntry PlayList
        {
            get;
            set;
        }

        public IRegionDisplaySettings ViewerSettings
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        #endregion
    }
}
