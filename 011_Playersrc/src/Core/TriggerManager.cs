using System.Collections.Generic;
using log4net;
using LorvoDex.Entities;
using LORSADEX.Core;
using LORSADEX.Definitions;

namespace Player.src.Core
{
    /// <summary>
    /// Keeps the server's triggers and answers whether one is triggered
    /// </summary>
    public class TriggerManager : ITriggerManager
    {
        private ILog log = LogManager.GetLogger(typeof(TriggerManager));

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void StartHosting()
        {
        }

        public bool IsTriggered(int triggerId)
        {
            return Triggers.Instance.IsTriggered(triggerId);
        }

        public void SetTrigger(string name, bool? set)
        {
        }

        public void UpdateTriggers(List<TriggerItemDTO> triggers)
        {
            Triggers.Instance.UpdateTriggers(triggers ?? new List<TriggerItemDTO>());
            Print();
        }

        public void Print()
        {
            log.Info("Triggers updated");
        }
    }
}
