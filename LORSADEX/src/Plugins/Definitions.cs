/*
 * Shared timing values: TickInterval of five seconds, WaitInterval of one second.
 */
using System;

namespace LORSADEX.Plugins
{
    public class Definitions
    {
        public static TimeSpan TickInterval = new TimeSpan(0, 0, 5);
        public static TimeSpan WaitInterval = new TimeSpan(0, 0, 1);
    }
}
