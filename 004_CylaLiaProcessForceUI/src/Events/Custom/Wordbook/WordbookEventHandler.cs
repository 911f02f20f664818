using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Resources;
using System.Collections.Concurrent;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    ///<summary>
    ///Logika zdarzeń wywodzących się z wewnętrznych zdarzeń SBO -  Wordbooks
    ///</summary>
    [EnableEvent("DORBEFEN_Wordbook")]
    class WordbookEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only for events whose FormTypeEx matches the attribute's form type, so
        /// events from other screens are rejected.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Keep this string identical to the EnableEvent argument; any mismatch silently drops
            // every event.
            return (itemEvent.FormTypeEx == "DORBEFEN_Wordbook");
        }
    }
}
