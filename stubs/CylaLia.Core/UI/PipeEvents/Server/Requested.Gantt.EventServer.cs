// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The add-on's event server: the hosted views (Gantt, PERT, traceability) send it messages over a
// named pipe (see Client/EventClient): first the password, then the message; a message waiting
// for an answer gets the Response of the response handler.
using System;
using System.IO.Pipes;
using System.Threading;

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
