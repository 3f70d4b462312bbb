/*
 * Runs a background thread that checks processes about every ten seconds. It kills any process
 * queued through VerifyExit that is still running once its timeout has passed, and any running
 * process whose name is in a comma-separated constant. Start must run before Stop. Stop clears the
 * run flag, which both the main loop and WaitUntil poll, and aborts the thread if it has not ended
 * within two seconds. The queue is shared between callers of VerifyExit and the worker thread.
 */
using Player.src.Definitions;
using System;
using System.Collections.Generic;
using System.Threading;
using Diag = System.Diagnostics;
using LORSADEX.IPComm;
using LORSADEX.IPComm.Events;
using log4net;
using LORSADEX;
using LORSADEX.Configuration;

namespace Player.src.Core
{
    public class ProcessManager : LORSADEX.Core.IProcessManager
    {
        private ILog log;

        private bool run = true;
        private Thread runThread;

        private SortedList<string, DateTime> candidates;
        private SortedList<string, DateTime> tickerList;
        private List<string> handlers;
        /// <summary>
        /// Each entry holds a process id as decimal text and the time after which that process may
        /// be killed.
        /// </summary>
        private Queue<KeyValuePair<string, DateTime>> verifyDeleteQueue;

        public ProcessManager()
        {
            candidates = new SortedList<string, DateTime>();
            tickerList = new SortedList<string, DateTime>();
            verifyDeleteQueue = new Queue<KeyValuePair<string, DateTime>>();
            handlers = new List<string>();
            log = LogManager.GetLogger(typeof(ProcessManager));
        }

        public void Start()
        {
            log.Debug("Start ProcessManager thread");
            runThread = new Thread(MaintainProcess);
            runThread.Start();
        }

        public void Stop()
        {
            log.Debug("Stop ProcessManager thread");
            run = false;
            DateTime stopTimeout = DateTime.Now.AddSeconds(2);
            while (runThread != null && runThread.IsAlive && DateTime.Now < stopTimeout)
            {
                Thread.Sleep(10);
            }

            if (runThread != null && runThread.IsAlive)
            {
                runThread.Abort();
            }
            log.Debug("ProcessManager stopped!");
        }

        /**
         * Maintain processes that are not exiting properly
         **/
        private void MaintainProcess()
        {
            // Counts 100 ms waits, and the checks run when it reaches 100. So the checks happen
            // roughly every 10 seconds, plus the time the checks themselves take.
            int counter = 0;
            while (run)
            {
                if (counter >= 100)
                {
                    counter = 0;
                    log.Debug("Check processes");
                    // The count is taken once, so entries re-queued during this pass are not
                    // visited again until the next pass.
                    int count = verifyDeleteQueue.Count;
                    for (int c = 0; c < count && run; c++)
                    {
                        KeyValuePair<string, DateTime> kvp = verifyDeleteQueue.Dequeue();
                        try
                        {
                            if (kvp.Value <= DateTime.Now)
                            {
                                //Verify that the process actually got removed
                                log.Debug("Check that process " + kvp.Key + " is not running.");
                                // GetProcessById throws when no process has that id, and int.Parse
                                // throws on non-numeric text. Either error lands in the catch
                                // below, and the entry is dropped from the queue.
                                Diag.Process p = Diag.Process.GetProcessById(int.Parse(kvp.Key));
                                if (p != null)
                                {
                                    log.Info("Kill process " + kvp.Key);
                                    p.Kill();
                                    // Waits at most 10 × 500 ms = 5 s for the process to exit, and
                                    // stops waiting early if the manager is being stopped.
                                    for (int k = 0; !p.HasExited && k < 10 && run; k++)
                                    {
                                        Thread.Sleep(500);
                                        p.Refresh();
                                    }
                                    if (p.HasExited)
                                    {
                                        log.Info("Process " + kvp.Key + " killed successful");
                                    }
                                    else
                                    {
                                        log.Info("Process " + kvp.Key + " failed to teminate");
                                    }
                                }
                            }
                            else
                            {
                                // The entry is not yet due, so it goes to the back of the queue
                                // for a later pass.
                                verifyDeleteQueue.Enqueue(kvp);
                            }
                        }
                        catch
                        {
                            log.Debug("Process no longer running");
                        }
                    }
                    log.Debug("Check for debugging processes and kill them");
                    try
                    {
                        // An exception for one name ends this loop, so the remaining names in the
                        // list wait for the next pass.
                        string[] procs = LORSADEX.Constants.KillProcesses.Split(",".ToCharArray());
                        foreach (string s in procs)
                        {
                            Diag.Process[] processes = Diag.Process.GetProcessesByName(s);
                            if (processes != null && processes.Length > 0)
                            {
                                foreach (Diag.Process p in processes)
                                {
                                    log.Info("Kill " + s + " process " + p.Id);
                                    p.Kill();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Failed to remove dw20.exe processes " + ex.Message);
                        log.Warn("", ex);
                    }
                }
                counter++;
                WaitUntil(100);
            }
        }

        /// <summary>
        /// Sleeps in 10 ms steps, so a cleared run flag ends the wait within about 10 ms instead of
        /// after the full time.
        /// </summary>
        private void WaitUntil(int milliseconds)
        {
            DateTime time = DateTime.Now.AddMilliseconds(milliseconds);
            while (run && time > DateTime.Now)
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Stores the time of the first TICK from each process. The ContainsKey test keeps later
        /// ticks from overwriting that time.
        /// </summary>
        private void IpcServer_MessageEvent(object sender, ClientEventArgs args)
        {
            if (args.MessageType == EVENT_TYPE.TICK)
            {
                //The ticker can sometimes go up and down because it is emulated.
                // Don´t spam the view.
                if (!tickerList.ContainsKey(args.Process.ToString()))
                {
                    tickerList.Add(args.Process.ToString(), DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Kills the process with that id if it still runs after the process timeout
        /// </summary>
        public void VerifyExit(string name)
        {
            // The deadline is now plus the configured process timeout. The entry is examined on
            // the first check pass after that deadline.
            lock (verifyDeleteQueue)
            {
                verifyDeleteQueue.Enqueue(new KeyValuePair<string, DateTime>(name, DateTime.Now.Add(LORSADEX.Core.Managers.Configuration.PlayerSettings.ProcessTimeOut)));
            }
        }
    }
}
