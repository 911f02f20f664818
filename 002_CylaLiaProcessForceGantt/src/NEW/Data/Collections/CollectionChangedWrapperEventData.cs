/*
 * Holds a callback for collection changes together with a dispatcher. It runs nothing itself, so
 * the code invoking Action decides whether to go through Dispatcher.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Collections
{
    /// <summary>A collection-changed subscriber with the dispatcher of the thread it subscribed on.</summary>
    public class CollectionChangedWrapperEventData
    {
        /// <summary>
        /// Neither argument is checked for null.
        /// </summary>
        public CollectionChangedWrapperEventData(Dispatcher dispatcher, Action<NotifyCollectionChangedEventArgs> action)
        {
            Dispatcher = dispatcher;
            Action = action;
        }

        public Dispatcher Dispatcher { get; private set; }

        public Action<NotifyCollectionChangedEventArgs> Action { get; private set; }
    }
}
