// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The event server's dispatcher: the answers that read the database (the Gantt view's availability
// requests) are run on it, one at a time, on a thread of its own (started the first time it is asked
// for); the caller waits for the answer. Work of a higher priority that waits goes first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace CylaLia.Core.UI.PipeEvents.Server
{
    public partial class EventServer
    {
        private static readonly Lazy<EventServerDispatcher> dispatcher = new Lazy<EventServerDispatcher>(() => new EventServerDispatcher());

        /// <summary>The dispatcher of the server's own thread.</summary>
        public static EventServerDispatcher DispDispatcher
        {
            get { return dispatcher.Value; }
        }
    }

    public class EventServerDispatcher
    {
        private readonly List<Work> waiting = new List<Work>();

        internal EventServerDispatcher()
        {
            new Thread(Run) { IsBackground = true, Name = "EventServer dispatcher" }.Start();
        }

        /// <summary>Runs the method with the arguments on the dispatcher's thread and answers its result (its exception is thrown here).</summary>
        public object Invoke(Delegate method, DispatcherPriority priority, params object[] args)
        {
            var work = new Work { Method = method, Priority = priority, Arguments = args };
            lock (waiting)
            {
                waiting.Add(work);
                Monitor.PulseAll(waiting);
            }
            work.Done.Wait();
            if (work.Error != null)
            {
                throw work.Error;
            }
            return work.Result;
        }

        private void Run()
        {
            while (true)
            {
                Work work;
                lock (waiting)
                {
                    while (waiting.Count == 0)
                    {
                        Monitor.Wait(waiting);
                    }
                    work = waiting.OrderByDescending(p => p.Priority).First();
                    waiting.Remove(work);
                }
                try
                {
                    work.Result = work.Method.DynamicInvoke(work.Arguments);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    work.Error = e.InnerException ?? e;
                }
                catch (Exception e)
                {
                    work.Error = e;
                }
                work.Done.Set();
            }
        }

        private class Work
        {
            public Delegate Method;
            public DispatcherPriority Priority;
            public object[] Arguments;
            public object Result;
            public Exception Error;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }
    }
}
