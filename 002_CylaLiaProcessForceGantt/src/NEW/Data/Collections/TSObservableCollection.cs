/*
 * An ObservableCollection whose change notifications reach each subscriber on the thread it
 * subscribed from. Subscribing records that thread's Dispatcher together with a wrapper that calls
 * the handler with this collection as sender. On each change, the handler table is copied under a
 * lock. Each handler then runs directly if it had no Dispatcher, or otherwise through a
 * synchronous Dispatcher.Invoke at DataBind priority, so the changing thread waits for it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Collections
{
    public class TSObservableCollection<T> : ObservableCollection<T>
    {
        private Dictionary<NotifyCollectionChangedEventHandler, CollectionChangedWrapperEventData> collectionChangedHandlers;


        public TSObservableCollection()
        {
            this.collectionChangedHandlers = new Dictionary<NotifyCollectionChangedEventHandler, CollectionChangedWrapperEventData>();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            KeyValuePair<NotifyCollectionChangedEventHandler, CollectionChangedWrapperEventData>[] handlers;
            // Copying under the lock and running handlers outside it lets handlers subscribe or
            // unsubscribe during a notification without changing the current round.
            lock (this.collectionChangedHandlers)
                handlers = this.collectionChangedHandlers.ToArray();
            if (handlers.Length == 0) // Optimization for most common case.
                return;
            foreach (var handler in handlers)
            {
                if (handler.Value.Dispatcher == null)
                    handler.Value.Action(e);
                else
                    handler.Value.Dispatcher.Invoke(
                        handler.Value.Action, System.Windows.Threading.DispatcherPriority.DataBind, e);
            }
        }

        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                var handlerDispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
                // The table is keyed by the delegate, so adding the same handler twice throws
                // ArgumentException, and removing an unknown handler does nothing.
                lock (this.collectionChangedHandlers)
                    this.collectionChangedHandlers.Add(value, new CollectionChangedWrapperEventData(handlerDispatcher, 
                        args => value(this, args)));
            }

            remove
            {
                lock (this.collectionChangedHandlers)
                    this.collectionChangedHandlers.Remove(value);
            }
    }
}


}
