/*
 * Builds a Quartz scheduler from player settings and registers up to two cron-triggered jobs: one
 * restarts the player and one restarts the player computer. Each job is added only when its cron
 * setting is non-empty. Both jobs receive the same parsed time range through their job data map,
 * so each can wait a random delay before acting. Init replaces any earlier scheduler, so it can be
 * called again after settings change. Stop, Pause and Resume act on whichever scheduler Init last
 * assigned, and do nothing while none has been assigned.
 */
using log4net;
using Quartz;
using Quartz.Impl;
using LorvoDex.Entities;
using System;

namespace GuardianService.Core.Cron
{
    /// <summary>
    /// Handles Cron jobs to be executed
    /// </summary>
    public class CronManager
    {
        #region Members

        private ISchedulerFactory schedulerFactory = new StdSchedulerFactory();
        private IScheduler scheduler;

        protected static ILog log = LogManager.GetLogger(typeof(CronManager));

        #endregion Members

        #region Methods

        internal void Init(BaseSettings playerSettings)
        {
            try
            {
                log.Info("Will now init the cron jobs...");
                if (scheduler != null)
                {
                    // Shutting down with true waits for running jobs to finish before the next
                    // scheduler is taken from the factory.
                    scheduler.Shutdown(true);
                }
                scheduler = schedulerFactory.GetScheduler();

                string restartPlayerCronJob = playerSettings.GetValue("RestartPlayerCronJob", "Player");
                string restartPlayerComputerCronJob = playerSettings.GetValue("RestartPlayerComputerCronJob", "Player");

                TimeSpan? jobTimeRange = TimeSpan.Zero;
                TimeSpan timeRange = TimeSpan.Zero;
                // If the setting is missing or is not a valid TimeSpan, TryParse leaves timeRange
                // at zero, which the jobs treat as no random delay.
                TimeSpan.TryParse(playerSettings.GetValue("CronJobTimeRange", "Player"), out timeRange);
                jobTimeRange = timeRange;

                if (!string.IsNullOrEmpty(restartPlayerCronJob))
                {
                    IJobDetail restartPlayerJob = JobBuilder.Create<Jobs.RestartPlayerJob>()
                    .WithIdentity("RestartPlayer", "group1")
                    .Build();
                    // The value is stored under the key that both jobs read back with
                    // Get("TimeRange") and cast to TimeSpan?.
                    restartPlayerJob.JobDataMap.Add("TimeRange", jobTimeRange);

                    ITrigger trigger = TriggerBuilder.Create()
                    .WithIdentity("trigger1", "group1")
                    .WithCronSchedule(restartPlayerCronJob)
                    .Build();

                    scheduler.ScheduleJob(restartPlayerJob, trigger);

                    log.Info("Scheduled a restart job for the player with following cron schedule: " + restartPlayerCronJob);
                }
                else
                {
                    log.Info("Will NOT add any cron job for restarting the player");
                }
                if (!string.IsNullOrEmpty(restartPlayerComputerCronJob))
                {
                    IJobDetail restartPlayerComputerJob = JobBuilder.Create<Jobs.RestartPlayerComputerJob>()
                    .WithIdentity("RestartPlayerComputerJob", "group1")
                    .Build();
                    ITrigger secondTrigger = TriggerBuilder.Create()
                    .WithIdentity("trigger2", "group1")
                    .WithCronSchedule(restartPlayerComputerCronJob)
                    .Build();

                    restartPlayerComputerJob.JobDataMap.Add("TimeRange", jobTimeRange);
                    scheduler.ScheduleJob(restartPlayerComputerJob, secondTrigger);

                    log.Info("Scheduled a restart job for the player computer with following cron schedule: " + restartPlayerComputerCronJob);
                }
                else
                {
                    log.Info("Will NOT add any cron job for restarting the player computer");
                }

                // Start is reached only if every enabled job was built and scheduled. An invalid
                // cron expression throws above, goes to the catch, and leaves the scheduler
                // unstarted with no job running.
                scheduler.Start();
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so callers of Init never see the
                // exception.
                log.Warn("Failed to init cron jobs with exception: " + ex);
            }
        }

        internal void Stop()
        {
            if (scheduler != null)
            {
                scheduler.Shutdown(true);
            }
        }

        internal void Pause()
        {
            if (scheduler != null)
            {
                scheduler.PauseAll();
            }
        }

        internal void Resume()
        {
            if (scheduler != null)
            {
                scheduler.ResumeAll();
            }
        }

        #endregion Methods
    }
}
