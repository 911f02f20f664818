// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Sends a message to the add-on's pipe server: a first message with the server's password, then
// the message itself, and reads the answer where one is awaited.
using System;
using System.IO.Pipes;
using System.Security.Principal;

namespace CylaLia.Core.UI.PipeEvents.Client
{
    public static partial class EventClient
    {
        private const int ConnectTimeout = 2000;

        public static void SendMessage(string serverName, string password, Message message)
        {
            Send(serverName, password, message, false);
        }

        public static void SendMessage(string serverName, string password, Message message, out Response response)
        {
            response = Send(serverName, password, message, true);
        }

        private static Response Send(string serverName, string password, Message message, bool awaitResponse)
        {
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", serverName, PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Identification))
                {
                    pipe.Connect(ConnectTimeout);
                    new Message { MessageText = password }.Serialize(pipe);
                    message.WaitForResponse = message.WaitForResponse || awaitResponse;
                    message.Serialize(pipe);
                    pipe.Flush();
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
