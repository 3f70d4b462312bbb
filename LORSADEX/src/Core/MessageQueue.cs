/*
 * A thread-safe queue: items are added from any thread and taken out all at once, in the order
 * they were added.
 */
using System.Collections.Generic;

namespace LORSADEX.Core
{
    public class MessageQueue<T>
    {
        private List<T> items = new List<T>();
        private object LOCK = new object();

        public void Add(T item)
        {
            lock (LOCK)
            {
                items.Add(item);
            }
        }

        public bool HasEntries
        {
            get
            {
                lock (LOCK)
                {
                    return items.Count > 0;
                }
            }
        }

        public List<T> EmptyQueue()
        {
            lock (LOCK)
            {
                List<T> result = items;
                items = new List<T>();
                return result;
            }
        }
    }
}
