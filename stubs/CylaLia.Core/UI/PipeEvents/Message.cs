// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The messages the add-on's hosted views (Gantt, PERT, traceability) send to the add-on's event
// server over a named pipe, and the server's response. Each is written to the pipe as one
// serialized object, so several can follow each other on the same stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CylaLia.Core.UI.PipeEvents
{
    [Serializable]
    public partial class Message
    {
        /// <summary>Who sends (e.g. "GanttXControl", "batchTraceabilityControl").</summary>
        public string EventSender { get; set; }

        /// <summary>What happened or what is asked (e.g. "rightClick", "RefreshData").</summary>
        public string EventType { get; set; }

        public Dictionary<string, object> Parameters { get; set; }

        /// <summary>Free text; the first message of a connection carries the server's password here.</summary>
        public string MessageText { get; set; }

        /// <summary>True when the sender waits for a Response after this message.</summary>
        public bool WaitForResponse { get; set; }

        public void Serialize(Stream stream)
        {
            new BinaryFormatter().Serialize(stream, this);
        }

        public static Message Deserialize(Stream stream)
        {
            return (Message)new BinaryFormatter().Deserialize(stream);
        }
    }

    [Serializable]
    public partial class Response
    {
        /// <summary>The answer, as text (the callers send serialized XML or JSON).</summary>
        public string ResponseObject { get; set; }

        public void Serialize(Stream stream)
        {
            new BinaryFormatter().Serialize(stream, this);
        }

        public static Response Deserialize(Stream stream)
        {
            return (Response)new BinaryFormatter().Deserialize(stream);
        }
    }
}
