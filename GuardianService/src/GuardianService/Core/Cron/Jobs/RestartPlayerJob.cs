/*
 * A Quartz job that waits a random delay within the TimeRange from its job data map. It then
 * clears the guardian connection and asks the player guardian services to restart the player. It
 * follows the same steps as the computer restart job, except that a failed restart is logged as a
 * warning together with the exception.
 */
using log4net;
using Quartz;
using System;
using System.Threading;

namespace GuardianService.Core.Cron.Jobs
{
    public class RestartPlayerJob : IJob
    {
        #region Members

        private static ILog log = LogManager.GetLogger(typeof(RestartPlayerJob));

        #endregion Members

        public TimeSpan? TimeRange
        {
            get;
            set;
        }

        public virtual void Execute(IJobExecutionContext context)
        {
            log.Info("Cron job trigger at " + DateTime.Now);

            object val = context.JobDetail.JobDataMap.Get("TimeRange");

            // A missing entry or a value that is not a TimeSpan gives null, which skips the delay.
            TimeRange = val as TimeSpan?;

            if (TimeRange.HasValue && TimeRange.Value > TimeSpan.Zero)
            {
                int timeRangeSeconds = (int)TimeRange.Value.TotalSeconds;

                var generator = new Random(DateTime.Now.Millisecond);
                int delay = generator.Next(0, timeRangeSeconds);

                log.Info("Cron job will wait for " + delay + " seconds before executing the job");
                // WaitUntil polls every 5 ms and returns early once the scheduler enters standby,
                // so the check below can abandon the restart instead of running it late.
                WaitUntil(DateTime.Now.Add(new TimeSpan(0, 0, delay)), context);
                log.Info("Cron job will now resume job.");
            }


            if (context.Scheduler.InStandbyMode)
            {
                log.Info("Scheduler has been shutdown. exit.");
                return;
            }

            try
            {
                GuardianConnection.Clear();
                GuardianConnection.PlayerGuardianServicesInstance.RestartPlayer();
            }
            catch (Exception ex)
            {
                log.Warn("Failed to send restart command " + ex.Message);
                log.Warn("", ex);
            }
        }

        private void WaitUntil(DateTime sleepUntil, IJobExecutionContext context)
        {
            while (!context.Scheduler.InStandbyMode && DateTime.Now < sleepUntil)
            {
                Thread.Sleep(5);
            }
        }
    }
}
