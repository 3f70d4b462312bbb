/*
 * Turns keyboard, mouse and online-status events from pHook into named trigger signals sent to
 * TriggerManager. Start subscribes the three handlers and Stop removes them; each handler builds a
 * few action strings and passes them to TriggerAction. TriggerAction matches those strings against
 * the token lists of the current TriggerMapping list, adds mappings that contain ALL, drops those
 * that contain EX(action), and sets each remaining trigger once by name. The mapping list comes
 * from SetData, while Init reads the separator and accept interval and adds a SHUTDOWN mapping if
 * none exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using SolriTro.Configuration;
using LORSADEX.Definitions;
using static LORSADEX.Core.Managers;
using LORSADEX.Modules;

namespace TouchTrigger
{
    public class TouchTrigger : GenericModule, IStateModule
    {
        private bool stateChanged;

        /// <summary>
        /// Limits the mouse trigger events being fired to one per accept interval
        /// </summary>
        private DateTime nextAcceptTime = DateTime.MinValue;

        /// <summary>
        /// Minimum gap between accepted mouse events; 500 ms until Init replaces it with the
        /// AcceptInterval setting.
        /// </summary>
        private TimeSpan acceptInterval = new TimeSpan(0, 0, 0, 0, 500);

        private bool[] stateMode;
        /// <summary>
        /// Token separator used to split mapping strings; set from the Separator setting in Init
        /// and passed to every TriggerMapping built afterwards.
        /// </summary>
        private string separator = " ";
        /// <summary>
        /// Mappings searched on every event; SetData swaps in a whole new list rather than editing
        /// this one.
        /// </summary>
        private List<TriggerMapping> mappings;

        /// <summary>
        /// Position of the last accepted mouse event, starting at 0,0, used by the movement
        /// threshold.
        /// </summary>
        private int mouseX;
        private int mouseY;

        public TouchTrigger()
        {
            this.log = log4net.LogManager.GetLogger(typeof(TouchTrigger));
            this.mappings = new List<TriggerMapping>();
        }

        public override void Init(ConfigBaseSection settings)
        {
            base.Init(settings);
            // Each TriggerMapping splits its tokens once, when it is constructed, so this
            // separator only affects mappings built after this point; mappings built earlier keep
            // their split.
            this.separator = this.Settings.GetValue("Separator", " ");
            // The default is the string form of 500 ms, 00:00:00.5000000; a setting such as
            // 00:00:01 gives one second.
            this.acceptInterval = TimeSpan.Parse(this.Settings.GetValue("AcceptInterval", new TimeSpan(0, 0, 0, 0, 500).ToString()));

            string shutdownMapping = this.Settings.GetValue("ShutdownMapping", "chr(27)");
            // Adds SHUTDOWN only when absent, so a SHUTDOWN mapping already supplied through
            // SetData is kept.
            if (!this.mappings.Exists(a => a.TriggerName == "SHUTDOWN"))
            {
                this.mappings.Add(new TriggerMapping("SHUTDOWN", this.Settings.GetValue("ShutdownMapping"), this.separator));
            }
        }

        public override string Name
        {
            get
            {
                // Runtime type name, so TouchTrigger unless a subclass is used.
                return base.GetType().Name;
            }
        }

        public bool StateChanged
        {
            get
            {
                return this.stateChanged;
            }
        }

        public override void SetData(object data, Type dataType)
        {
            // Only a Dictionary<string, string> of trigger name to mapping string changes the
            // mappings; any other type is handled by the base call alone.
            base.SetData(data, dataType);

            // Make sure the data is what we need
            if (dataType == typeof(Dictionary<string, string>))
            {
                // Extract in the list
                List<TriggerMapping> newMappings = new List<TriggerMapping>();
                Dictionary<string, string> dataMap = (Dictionary<string, string>)data;
                foreach (string key in dataMap.Keys)
                {
                    // Each value is split into tokens with the current separator, e.g. "MOUSE_LEFT
                    // key(*)" with a space gives MOUSE_LEFT and key(*).
                    newMappings.Add(new TriggerMapping(key, dataMap[key], this.separator));
                }

                // Update the list
                TriggerMapping shutdownMap = newMappings.Find(a => a.TriggerName == "SHUTDOWN");
                // A SHUTDOWN mapping from the ShutdownMapping setting is added when the data has
                // none, and replaces a supplied one whose token list is empty, so the new list
                // always holds a SHUTDOWN trigger.
                if (shutdownMap == null)
                {
                    newMappings.Add(new TriggerMapping("SHUTDOWN", this.Settings.GetValue("ShutdownMapping"), this.separator));
                }
                else if (shutdownMap.Mapping.Count == 0)
                {
                    // If we have the shutdown trigger but have no mappings, add the internal map
                    newMappings.Remove(shutdownMap);
                    newMappings.Add(new TriggerMapping("SHUTDOWN", this.Settings.GetValue("ShutdownMapping"), this.separator));
                }

                // The list is replaced in one assignment, only after it is complete.
                this.mappings = newMappings;
                this.log.Info("Trigger mappings updated");
            }
        }

        public override void Start()
        {
            try
            {
                // Handlers are attached only when pHook is set; any exception while subscribing is
                // ignored and the base start still runs.
                if (this.pHook != null)
                {
                    this.pHook.KeyPressEvent += new KeyPress(this.pHook_KeyPressEvent);
                    this.pHook.OnMouseActivityEvent += new OnMouseActivity(this.pHook_OnMouseActivityEvent);
                    this.pHook.OnlineStatusChangeEvent += new OnlineStatusChange(this.pHook_OnlineStatusChangeEvent);
                }
            }
            catch
            {
            }

            base.Start();
        }

        /// <summary>
        /// Sets every OFFLINE-mapped trigger to true when the connection goes offline and to false
        /// when it comes back online.
        /// </summary>
        private void pHook_OnlineStatusChangeEvent(object sender, OnlineStatusEventArgs args)
        {
            // On and offline triggers inverted as that is our setting!
            this.TriggerAction(new string[] { "OFFLINE" }, !args.IsOnline);
        }

        private void pHook_OnMouseActivityEvent(object sender, MouseEventArgs args)
        {
            /* 
             * this will get called as the mouse moves with no buttons pressed
             * we need to check what is pressed and act accordingly
             * parse out which buttons are pressed, if any, and call triggeraction 
             * with them..
             * *
            */
            if (this.nextAcceptTime <= DateTime.Now)
            {
                // The next accept time moves forward before the event is handled, so events
                // arriving within the interval are dropped entirely and their positions are not
                // recorded.
                this.nextAcceptTime = DateTime.Now.Add(this.acceptInterval);
                try
                {
                    string button = "MOUSE_NONE";

                    // Only a single pressed button matches a case; MouseButtons is a flags value,
                    // so a combination such as Left with Right falls to default and is treated as
                    // no button.
                    switch (args.Button)
                    {
                        case System.Windows.Forms.MouseButtons.Left:
                            button = "MOUSE_LEFT";
                            break;
                        case System.Windows.Forms.MouseButtons.Middle:
                            button = "MOUSE_MIDDLE";
                            break;
                        case System.Windows.Forms.MouseButtons.Right:
                            button = "MOUSE_RIGHT";
                            break;
                        case System.Windows.Forms.MouseButtons.XButton1:
                            button = "MOUSE_XBUTTON1";
                            break;
                        case System.Windows.Forms.MouseButtons.XButton2:
                            button = "MOUSE_XBUTTON";
                            break;
                        default:
                            break;
                    }

                    // Only get movements if there is no mouse button active
                    if (button == "MOUSE_NONE")
                    {
                        // A move counts only when either axis differs by more than 10 pixels from
                        // the last accepted position, e.g. from (100,100) to (105,112) the Y
                        // change of 12 gives MOUSE_MOVE.
                        if ((Math.Abs(args.X - this.mouseX) > 10) || (Math.Abs(args.Y - this.mouseY) > 10))
                        {
                            button = "MOUSE_MOVE";
                        }
                    }

                    // Stored on every accepted event, with or without a button, so the next
                    // comparison measures from here.
                    this.mouseX = args.X;
                    this.mouseY = args.Y;

                    if (button != "MOUSE_NONE")
                    {
                        this.log.Debug("Mouse event triggered " + button);
                        // MOUSE_* lets one mapping token match any mouse action.
                        this.TriggerAction(new string[] { button, "MOUSE_*" });
                    }
                }
                catch (Exception err)
                {
                    this.log.Warn("Failed to trigger mouse", err);
                }
            }
        }

        public override void Stop()
        {
            try
            {
                // Removal works because a new delegate for the same method and instance equals the
                // one added in Start; any exception here is ignored and the base stop still runs.
                this.pHook.KeyPressEvent -= new KeyPress(this.pHook_KeyPressEvent);
                this.pHook.OnMouseActivityEvent -= new OnMouseActivity(this.pHook_OnMouseActivityEvent);
                this.pHook.OnlineStatusChangeEvent -= new OnlineStatusChange(this.pHook_OnlineStatusChangeEvent);
            }
            catch
            {
            }

            base.Stop();
        }

        private void pHook_KeyPressEvent(object sender, KeyPressEventArgs args)
        {
            try
            {
                /* check if key has been mapped into any trigger
                1) create string to represent the key press:
                    map key to chr(27), KEY_A, sequences
                 */
                char key = args.KeyChar;
                // Three candidate tokens per key: chr(n) with the key code cast to a byte, the
                // character itself, and the wildcard key(*); e.g. A gives chr(65), A and key(*).
                this.TriggerAction(new string[] { "chr(" + ((byte)key).ToString() + ")", new string(key, 1), "key(*)" });
            }
            catch (Exception err)
            {
                this.log.Warn("Failed to trigger keypress", err);
            }
        }

        /// <summary>
        /// No active state: TriggerManager receives null for each matched trigger.
        /// </summary>
        private void TriggerAction(string[] actions)
        {
            this.TriggerAction(actions, null);
        }

        /// <summary>
        /// Collects mappings whose tokens equal any action, plus every mapping containing ALL, then
        /// sets each trigger name once unless some mapping of that name contains EX(action) for one
        /// of the actions. E.g. a mapping with tokens ALL and EX(MOUSE_MOVE) fires on a key press
        /// but is skipped for MOUSE_MOVE.
        /// </summary>
        private void TriggerAction(string[] actions, bool? active)
        {
            // Determine if we need to trigger
            List<TriggerMapping> triggers = new List<TriggerMapping>();
            List<TriggerMapping> excludedTriggers = new List<TriggerMapping>();
            foreach (string action in actions)
            {
                List<TriggerMapping> search = null;
                List<TriggerMapping> searchExclude = null;
                try
                {
                    // Matching is exact, case-sensitive equality of whole tokens; an exception
                    // during the search leaves this action unmatched.
                    search = this.mappings.FindAll(a => a.Mapping.Exists(b => b == action));
                }
                catch
                {
                }

                try
                {
                    searchExclude = this.mappings.FindAll(a => a.Mapping.Exists(b => b == "EX(" + action + ")"));
                }
                catch
                {
                }

                if (search != null && search.Count > 0)
                {
                    triggers.AddRange(search);
                }

                if (searchExclude != null && searchExclude.Count > 0)
                {
                    excludedTriggers.AddRange(searchExclude);
                }
            }

            List<TriggerMapping> searchAll = this.mappings.FindAll(a => a.Mapping.Exists(b => b == "ALL"));

            if (searchAll != null && searchAll.Count > 0)
            {
                triggers.AddRange(searchAll);
            }

            // Distinct the list
            foreach (TriggerMapping trigger in triggers.DistinctBy(a => a.TriggerName))
            {
                // Check for excludes
                if (excludedTriggers != null && excludedTriggers.Count > 0 && excludedTriggers.Exists(a => a.TriggerName == trigger.TriggerName))
                {
                    // Exclusion is by trigger name, so an EX token in any mapping with that name
                    // blocks the trigger even when another mapping of the same name matched.
                    continue;
                }

                this.log.Debug("Recieved signal on trigger " + trigger.TriggerName);
                if (active.HasValue)
                {
                    // From online-status events this is the inverted online flag, forcing the
                    // trigger state.
                    TriggerManager.SetTrigger(trigger.TriggerName, active.Value);
                }
                else
                {
                    // Just send whatever triggers are set
                    TriggerManager.SetTrigger(trigger.TriggerName, null);
                }
            }
        }
    }
}
