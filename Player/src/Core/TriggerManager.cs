using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using log4net;
using LorvoDex.Entities;
using LORSADEX.Contracts;
using LORSADEX.Core;
using LORSADEX.Definitions;

namespace Player.src.Core
{
    /// <summary>
    /// Keeps the server's triggers and their state. Modules and the trigger service switch them by
    /// name or id (null toggles); a timed trigger that is switched on goes off again after its
    /// timeout. Each trigger's key mapping is handed to the modules. The trigger service is hosted
    /// at TriggerSettings.GetServiceUrl().
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TriggerManager : ITriggerManager, ITriggerServices
    {
        private ILog log = LogManager.GetLogger(typeof(TriggerManager));
        private object LOCK = new object();
        private List<Trigger> triggers = new List<Trigger>();
        private WebServiceHost host;

        public void Start()
        {
        }

        public void Stop()
        {
            if (host != null)
            {
                host.Close();
                host = null;
            }
        }

        public void StartHosting()
        {
            if (Managers.Configuration.TriggerSettings.IsActive)
            {
                host = new WebServiceHost(this, new Uri(Managers.Configuration.TriggerSettings.GetServiceUrl()));
                host.Open();
                log.Info("Trigger service at " + Managers.Configuration.TriggerSettings.GetServiceUrl());
            }
        }

        public bool IsTriggered(int triggerId)
        {
            lock (LOCK)
            {
                Trigger trigger = triggers.Find(a => a.Id == triggerId);
                if (trigger != null && trigger.IsTimedTrigger && trigger.IsTriggered && trigger.Timeout <= DateTime.Now)
                {
                    trigger.IsTriggered = false;
                }
                return trigger != null && trigger.IsTriggered;
            }
        }

        public void SetTrigger(string name, bool? set)
        {
            lock (LOCK)
            {
                triggers.FindAll(a => a.Name == name).ForEach(a => Set(a, set));
            }
        }

        private bool Set(Trigger trigger, bool? set)
        {
            trigger.IsTriggered = set ?? !trigger.IsTriggered;
            trigger.IsLocalTriggered = true;
            if (trigger.IsTimedTrigger && trigger.IsTriggered)
            {
                trigger.Timeout = DateTime.Now.Add(trigger.TimeoutInterval);
            }
            log.Info("Trigger " + trigger.Name + " is " + (trigger.IsTriggered ? "on" : "off"));
            return true;
        }

        public void UpdateTriggers(List<TriggerItemDTO> triggerItems)
        {
            lock (LOCK)
            {
                triggers = (triggerItems ?? new List<TriggerItemDTO>()).Where(a => a.IsActive).Select(a => new Trigger(a)).ToList();
            }
            Print();
            Managers.ModuleManager.SendDataToModules(triggers.ToDictionary(a => a.Name, a => a.KeyMapping), typeof(Dictionary<string, string>));
        }

        public void Print()
        {
            lock (LOCK)
            {
                log.Info("Triggers: " + string.Join(", ", triggers.Select(a => a.Name + "=" + a.IsTriggered)));
            }
        }

        public bool SetTriggerStatusById(int id, bool isTriggered)
        {
            lock (LOCK)
            {
                Trigger trigger = triggers.Find(a => a.Id == id);
                return trigger != null && Set(trigger, isTriggered);
            }
        }

        public bool SetTriggerStatus(string name, bool isTriggered)
        {
            lock (LOCK)
            {
                Trigger trigger = triggers.Find(a => a.Name == name);
                return trigger != null && Set(trigger, isTriggered);
            }
        }

        public List<Trigger> GetTriggers()
        {
            lock (LOCK)
            {
                return triggers.ToList();
            }
        }
    }
}
