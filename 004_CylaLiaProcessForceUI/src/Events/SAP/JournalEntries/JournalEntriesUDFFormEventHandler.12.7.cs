/*
 * Registers a handler under the "-392" key whose five overrides, covering menu click, picker click
 * and print, each pass the event unchanged to the base ApplicationItemEvent, so behaviour stays
 * that of the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Removing any of these overrides would leave base behaviour unchanged, since each only
        /// forwards its arguments.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Print has only an after override.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
    }
}
