/*
 * A System.Timers.Timer that remembers its starting interval so Restart can reset the countdown.
 */
namespace TouchTrigger
{
    using System.Timers;

    public class WatchdogTimer : Timer
    {
        private readonly double _timeout;

        public WatchdogTimer()
        {
            _timeout = Interval;
        }

        public WatchdogTimer(double interval)
            : base(interval)
        {
            _timeout = interval;
        }

        /// <summary>
        /// Assigning Interval while the timer is enabled restarts its count.
        /// </summary>
        public void Restart()
        {
            Interval = _timeout;
        }
    }
}
