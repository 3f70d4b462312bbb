/*
 * Holds one trigger name and the action tokens that fire it, parsed once from a mapping string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TouchTrigger
{
    public class TriggerMapping
    {
        public TriggerMapping(string triggerName, string mapping, string separator)
        {
            this.TriggerName = triggerName;
            this.Mapping = this.GetMapping(mapping, separator);
        }

        public string TriggerName { get; set; }

        public List<string> Mapping { get; set; }

        /// <summary>
        /// Splits on the whole separator, keeping empty entries: "A  B" with one space gives A, an
        /// empty token and B; without the separator the string is one token.
        /// </summary>
        private List<string> GetMapping(string mapping, string separator)
        {
            List<string> actionList = new List<string>();
            if (mapping.Contains(separator))
            {
                string[] actions = mapping.Split(new string[] { separator }, StringSplitOptions.None);
                actionList.AddRange(actions);
            }
            else
            {
                actionList.Add(mapping);
            }

            return actionList;
        }
    }
}
