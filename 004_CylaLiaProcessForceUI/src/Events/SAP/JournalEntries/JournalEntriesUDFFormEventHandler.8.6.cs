/*
 * Declares an item-event handler class, marked by an attribute, whose five overrides for form
 * resize, form unload and got-focus callbacks all have empty bodies, so nothing happens here for
 * those events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

#pragma warning disable CS4014

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Any event callbacks not overridden below are inherited unchanged from ApplicationItemEvent.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every override receives the form ID and the event by reference but neither reads nor
        /// changes either.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
