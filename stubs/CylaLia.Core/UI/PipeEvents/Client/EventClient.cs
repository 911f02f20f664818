// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Sends one message to the add-on's event server. The server is a
// named pipe on this machine named by the server name the add-on handed to the host; a connection
// first sends a message carrying the server's password, then the message itself, and, when the
// message waits for one, reads the server's response.
using System;
using System.IO.Pipes;
using System.Security.Principal;

namespace CylaLia.Core.UI.PipeEvents.Client
{
    public static partial class EventClient
    {
        // How long a connection to the server may take.
        private const int ConnectTimeoutMilliseconds = 2000;

        public static void SendMessage(string serverName, string password, Message message)
        {
            message.WaitForResponse = false;
            Send(serverName, password, message);
        }

        public static void SendMessage(string serverName, string password, Message message, out Response response)
        {
            message.WaitForResponse = true;
            response = Send(serverName, password, message);
        }

        private static Response Send(string serverName, string password, Message message)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", serverName, PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Identification))
                {
                    pipe.Connect(ConnectTimeoutMilliseconds);
                    new Message { MessageText = password }.Serialize(pipe);
                    pipe.WaitForPipeDrain();
                    message.Serialize(pipe);
                    pipe.WaitForPipeDrain();
                    return message.WaitForResponse ? Response.Deserialize(pipe) : null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Message send failed", ex);
            }
        }
    }
}
