// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The add-on's event server: the hosted views (Gantt, PERT, traceability) send it messages over a
// named pipe (see Client/EventClient): first the password, then the message; a message waiting
// for an answer gets the Response of the response handler.

using System;
using System.IO.Pipes;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace CylaLia.Core.UI.PipeEvents.Server
{
    public delegate void ResponseMessageHandler(object sender, Message message, out Response response);

    public partial class EventServer
    {
        private Thread listener;
        private volatile bool running;

        public EventServer(string serverName, string serverPassword)
        {
            ServerName = serverName;
            ServerPassword = serverPassword;
        }

        /// <summary>The pipe's name, which the views are given to connect to.</summary>
        public string ServerName { get; private set; }

        /// <summary>What the first message of each connection must carry.</summary>
        public string ServerPassword { get; private set; }

        /// <summary>Messages that wait for no answer.</summary>
        public event EventHandler<Message> MessageReceived;

        /// <summary>Messages that wait for an answer.</summary>
        public event ResponseMessageHandler ResponseMessageReceived;

        public void Start()
        {
            if (running)
            {
                return;
            }
            running = true;
            listener = new Thread(Listen) { IsBackground = true, Name = "EventServer " + ServerName };
            listener.Start();
        }

        public void Stop()
        {
            running = false;
        }

        private void Listen()
        {
            while (running)
            {
                try
                {
                    using (var pipe = new NamedPipeServerStream(ServerName, PipeDirection.InOut, 1))
                    {
                        pipe.WaitForConnection();
                        if (!running)
                        {
                            return;
                        }
                        var login = Message.Deserialize(pipe);
                        if (login.MessageText != ServerPassword)
                        {
                            continue;
                        }
                        var message = Message.Deserialize(pipe);
                        if (message.WaitForResponse)
                        {
                            Response response = null;
                            ResponseMessageReceived?.Invoke(this, message, out response);
                            (response ?? new Response()).Serialize(pipe);
                            pipe.WaitForPipeDrain();
                        }
                        else
                        {
                            MessageReceived?.Invoke(this, message);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("EventServer " + ServerName + ": " + e.Message);
                }
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The event server's dispatcher: the answers that read the database (the Gantt view's availability
// requests) are run on it, one at a time, on a thread of its own (started the first time it is asked
// for); the caller waits for the answer. Work of a higher priority that waits goes first.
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
