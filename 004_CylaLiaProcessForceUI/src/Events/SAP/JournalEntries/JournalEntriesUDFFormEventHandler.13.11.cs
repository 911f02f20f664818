/*
 * Handles item events for the form type named in its attribute; each of its five print, print-data
 * and right-click overrides only forwards to the base handler, so behaviour is the same as the
 * base class.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed on by ref, so any change the base handler makes to it reaches
            // the caller.
            base.OnPrintBefore(FormUID, ref itemEvent);
        }
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
