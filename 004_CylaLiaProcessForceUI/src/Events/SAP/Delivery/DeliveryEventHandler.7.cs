/*
 * Handles events on forms of type "140". After such a form loads, it is passed to
 * DeliveryFormUpdater. After a data selection on one, a selection with several columns is replaced
 * through GetDataTableRow. HandleEvent limits handling to this form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (System.Exception ex)
            {
                // Update failures do not propagate; the exception message is shown under this
                // status-bar error key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, global::CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                if (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140")
                {
                    // Only selections with more than one column are replaced; a single-column
                    // selection passes through unchanged.
                    if (evargs.SelectedObjects.Cols.Count > 1)
                        evargs.SelectedObjects = evargs.SelectedObjects.GetDataTableRow("");
                }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
          => itemEvent.FormTypeEx == "140";
    }
}
