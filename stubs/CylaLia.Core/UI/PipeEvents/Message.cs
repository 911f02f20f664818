// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A message that the add-on's hosted views (Gantt, PERT, traceability) send to the add-on over a
// named pipe: who sends it, what happened, and its parameters. On the pipe each message is
// written with BinaryWriter: sender, type, text, whether a response is awaited, then the
// parameters as name/value text pairs (values in the invariant culture).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace CylaLia.Core.UI.PipeEvents
{
    public partial class Message
    {
        public string EventSender { get; set; } = string.Empty;

        public string EventType { get; set; } = string.Empty;

        /// <summary>Free text; the first message on a connection carries the server's password.</summary>
        public string MessageText { get; set; } = string.Empty;

        public bool WaitForResponse { get; set; }

        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();

        public void Serialize(Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true);
            writer.Write(EventSender ?? string.Empty);
            writer.Write(EventType ?? string.Empty);
            writer.Write(MessageText ?? string.Empty);
            writer.Write(WaitForResponse);
            Dictionary<string, object> parameters = Parameters ?? new Dictionary<string, object>();
            writer.Write(parameters.Count);
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                writer.Write(parameter.Key);
                writer.Write(Convert.ToString(parameter.Value, CultureInfo.InvariantCulture) ?? string.Empty);
            }
            writer.Flush();
        }
    }

    /// <summary>The add-on's answer to a message that awaits one (its object as JSON text).</summary>
    public partial class Response
    {
        public string ResponseObject { get; set; } = string.Empty;

        public static Response Deserialize(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true);
            return new Response { ResponseObject = reader.ReadString() };
        }
    }
}
