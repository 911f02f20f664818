/*
 * Subscribes, through the EnableEvent attribute with the key "-392", to item events for a Journal
 * Entries UDF form, and overrides the resize, unload and got-focus callbacks of
 * ApplicationItemEvent. Each override has an empty body, so this handler runs no code of its own
 * for these events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Represents a class that handles Journal Entries UDF events (Sap and CT)
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <inheritdoc/>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <inheritdoc/>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Accepts the after-got-focus callback and ignores it, leaving itemEvent unchanged.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
