/*
 * Declares a handler for one form, tagged with the identifier "-392", that overrides five event
 * callbacks from ApplicationItemEvent. Every override has an empty body and never calls base, so
 * these events do nothing in this class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The after and before menu-click pair gets the form's ID and the event by reference, but
        /// neither reads nor changes them.
        /// </summary>
        public override void OnMenuClickAfter(
                                                                                  string FormUID,
                                                                                  ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(
                                                                                  string FormUID,
                                                                                  ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The picker callbacks likewise leave itemEvent unchanged.
        /// </summary>
        public override void OnPickerClickedAfter(
                                                                                              string FormUID,
                                                                                              ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedBefore(
                                                                                              string FormUID,
                                                                                              ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The after-print callback is the last override and also does nothing.
        /// </summary>
        public override void OnPrintAfter(
                                                                                string FormUID,
                                                                                ref PItemEvent itemEvent)
        {
        }
    }
}
