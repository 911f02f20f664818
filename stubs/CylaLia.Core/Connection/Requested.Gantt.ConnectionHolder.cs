// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using CylaLia.Core.UI.PipeEvents.Server;

namespace CylaLia.Core.Connection
{
    public static partial class ConnectionHolder
    {
        /// <summary>The add-on's event server, to which the hosted views are pointed.</summary>
        public static EventServer EventServer { get; set; }
    }
}
