/*
 * The exception type that the command-line service base throws once its automatic WCF host
 * restarts are used up. It carries the standard constructors, including the protected one used
 * when a [Serializable] exception is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace System.ServiceProcess
{
    [Serializable()]
    public class CmdLineException : Exception
    {
        #region Constructeurs
        public CmdLineException() : base()
        {
        }

        public CmdLineException(string message) : base(message)
        {
        }

        public CmdLineException(string message, Exception inner) : base(message, inner)
        {
        }

        protected CmdLineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
