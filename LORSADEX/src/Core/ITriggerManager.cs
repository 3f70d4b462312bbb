/*
 * Keeps trigger states. They are updated from a list of trigger items, set by name with a nullable
 * flag and queried by id, and hosting is started separately.
 */
using System.Collections.Generic;
using LorvoDex.Entities;

namespace LORSADEX.Core
{
    public interface ITriggerManager
    {
        void Start();
        
        void Stop();

        void StartHosting();

        bool IsTriggered(int triggerId);

        void SetTrigger(string name, bool? set);

        void UpdateTriggers(List<TriggerItemDTO> triggers);

        void Print();
    }
}
