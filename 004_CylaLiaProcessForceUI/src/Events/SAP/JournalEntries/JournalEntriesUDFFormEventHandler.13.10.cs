/*
 * Binds an item-event handler to form type "-392" through the EnableEvent attribute; every
 * override here has an empty body and never calls base, so print and right-click events reach this
 * class and do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Base;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Dokument księgowy, formularz pól użytkownika
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Right-click before and after both return without changing itemEvent, even though it is
        /// passed by ref.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
