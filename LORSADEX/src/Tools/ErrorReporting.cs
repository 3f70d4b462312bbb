/*
 * Stops Windows from showing its crash dialogs for this process. It installs a process-wide
 * unhandled exception filter, then sets the error mode that suppresses the
 * general-protection-fault box; failures are only logged.
 */
using log4net;
using System;
using System.Runtime.InteropServices;

namespace LORSADEX.Tools
{
    public class ErrorReporting
    {
        private const uint SYSTEM_DEFAULT = 0;
        private const uint SEM_FAILCRITICALERRORS = 1;
        private const uint SEM_NOALIGNMENTFAULTEXCEPT = 4;
        private const uint SEM_NOGPFAULTERRORBOX = 2;
        private const uint SEM_NOOPENFILEERRORBOX = 32768;
        private static FilterDelegate exceptionFilter;
        private static ILog log = LogManager.GetLogger(typeof(ErrorReporting));

        [DllImport("kernel32.dll", EntryPoint = "SetUnhandledExceptionFilter")]
        private static extern FilterDelegate SetUnhandledExceptionFilter(FilterDelegate lpTopLevelExceptionFilter);

        [DllImport("kernel32.dll", EntryPoint = "SetErrorMode")]
        private static extern uint SetErrorMode(uint uMode);

        public static void DisableErrorReporting()
        {
            try
            {
                // kept in a static field so that the collector does not free what native code calls
                exceptionFilter = (ex) => { return true; };
                SetUnhandledExceptionFilter(exceptionFilter);
                // Only the fault-box flag is passed, so this replaces any error mode flags the
                // process had set before.
                SetErrorMode(SEM_NOGPFAULTERRORBOX);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to disable error reporting", ex);
            }
        }
        /// <summary>
        /// Managed signature handed to native code as the filter callback.
        /// </summary>
        public delegate bool FilterDelegate(Exception ex);
    }
}
