/*
 * Routes SAP form events for the form type given to EnableEvent to shared helpers: resize and
 * focus events go to ToolsFormHelpers, and unloading drops the form's entry from GlobalRepository.
 */
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Models.JournalEntries;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Form is looked up by UID, identifying which open instance raised
            // the event.
            ToolsFormHelpers.OnFormResizeAfter(Application.Forms.Item(FormUID));
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ToolsFormHelpers.OnFormResizeBefore(Application.Forms.Item(FormUID));
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The unload-after event removes the global keyed by this form's UID, so nothing stays
            // stored for a closed form.
            GlobalRepository.RemoveGlobal(FormUID);
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Unlike the resize handlers, this looks the form up by type and instance count from
            // the event, then passes the focused item's UID.
            ToolsFormHelpers.OnGotFocusItem(Application.Forms.GetForm(FormUID, itemEvent.FormTypeCount), itemEvent.ItemUID);
        }
    }
}
