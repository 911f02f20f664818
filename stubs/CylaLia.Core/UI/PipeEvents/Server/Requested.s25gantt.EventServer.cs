// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The event server's dispatcher: the answers that read the database (the Gantt view's availability
// requests) are run on it one at a time, on a thread of its own, started the first time it is
// asked for.
using System.Threading;
using System.Windows.Threading;

namespace CylaLia.Core.UI.PipeEvents.Server
{
    public partial class EventServer
    {
        private static readonly object dispatcherLock = new object();
        private static Dispatcher dispatcher;

        /// <summary>The dispatcher of the server's own thread (started the first time it is asked for).</summary>
        public static Dispatcher DispDispatcher
        {
            get
            {
                lock (dispatcherLock)
                {
                    if (dispatcher == null)
                    {
                        using (var ready = new ManualResetEventSlim())
                        {
                            var thread = new Thread(() =>
                            {
                                dispatcher = Dispatcher.CurrentDispatcher;
                                ready.Set();
                                Dispatcher.Run();
                            }) { IsBackground = true, Name = "EventServer dispatcher" };
                            thread.Start();
                            ready.Wait();
                        }
                    }
                    return dispatcher;
                }
            }
        }
    }
}
