using System.Collections.Generic;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// Uses a single buffered queue
    /// </summary>
    public class WorkerQueue<T>
    {
        private List<T> items;

        public WorkerQueue()
        {
            items = new List<T>(5);
        }

        public WorkerQueue(int capacity)
        {
            items = new List<T>(capacity);
        }

        /// <summary>
        /// Enqueues an element
        /// </summary>
        /// <param name="item"></param>
        /// <param name="overrides">If true all previous enqueued elements are discarded.</param>
        public void Enqueue(T item, bool overrides)
        {
            if (overrides) items.Clear();
            items.Add(item);
        }

        public T PopItem()
        {
            if (items.Count == 0) return default(T);

            T t = items[0];
            items.RemoveAt(0);
            return t;
        }

        public void Clear()
        {
            items.Clear();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsEmpty{
            get{ return items.Count == 0; }
        }
    }
}
