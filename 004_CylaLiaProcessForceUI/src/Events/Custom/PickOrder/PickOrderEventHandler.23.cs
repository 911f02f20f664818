/*
 * Handles item events for the pick order form in the SAP Business One UI. After a watched field
 * changes outside find mode, it loads the form into a pick order document object, recalculates the
 * affected required-item line, and writes the document back to the form while the form is frozen.
 * On close it drops the form's entry from a static per-form dictionary on PickOrderForm. On resize
 * it passes the event to the restore and resizer helpers.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.NewUI.Forms;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.Forms.ProductionOrder;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Forms.ProductionOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// Registers this handler only for item events raised by the form type "DORBEFEN_PickOrder".
    /// </summary>
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only items listed in itemsToValidate whose value actually changed go on to the
                // reload and write-back.
                if ((!itemEvent.ItemChanged) || (!itemsToValidate.Contains(itemEvent.ItemUID)))
                {
                    return;
                }
                Form FormItem = itemEvent.CurrentForm;
                // In find mode the handler returns without building a document.
                if (FormItem.Mode == BoFormMode.fm_FIND_MODE) return;
                // Creates an empty pick order document whose contents then come only from the form
                // through LoadFromForm.
                CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder pickOrder = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder;
                try
                {
                    // The finally block unfreezes the form even when loading or recalculation
                    // throws.
                    FormItem.Freeze(true);
                    (pickOrder as UIUDOBean).LoadFromForm(FormItem);
                    // Matrix rows are 1-based while SetCurrentLine takes a 0-based index, so row 3
                    // selects line index 2.
                    if (itemEvent.ColUID == "rqIPiQCol")
                    {
                        ((IUDOChildBean)pickOrder.RequiredItems).SetCurrentLine(itemEvent.Row - 1);
                        // Writes -1 and then the original picked quantity back, so the property
                        // setter runs twice and ends on the unchanged value.
                        Double originalValue = pickOrder.RequiredItems.U_PickedQty;
                        pickOrder.RequiredItems.U_PickedQty = -1;
                        pickOrder.RequiredItems.U_PickedQty = originalValue;

                        (pickOrder.RequiredItems as CylaLia.ProcessForce.API.Documents.PickOrder.PickOrderRequiredItems).SetBinAllocations();
                    }
                    else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        Form form = application.Forms.Item(itemEvent.FormUID);
                        // Clears the distribution rule codes for the changed row of the porRqIMtx
                        // matrix.
                        CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, form);
                    }
                    else if (itemEvent.ColUID.Equals("rqISWCCol"))
                    {
                        ((IUDOChildBean)pickOrder.RequiredItems).SetCurrentLine(itemEvent.Row - 1);
                        (pickOrder.RequiredItems as CylaLia.ProcessForce.API.Documents.PickOrder.PickOrderRequiredItems).SetWhsQty();
                    }
                    (pickOrder as UIUDOBean).LoadToForm(FormItem);
                }
                catch (Exception ex)
                {
                    // Errors are shown in the status bar and not rethrown, and the document is not
                    // written back to the form.
                    application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    FormItem.Freeze(false);
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// Nothing is done after the form loads.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            
            }
            finally
            {
            }
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Without this removal, the static dictionary would keep an entry for every closed
                // form.
                if(PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                {
                    PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
                }
            }
            finally
            {
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // When the restore helper has flagged resize events to be ignored, the layout is
                // not adjusted.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                Form myForm = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(myForm, ref itemEvent);
                // The resizer runs only when the form is visible.
                if (myForm.Visible)
                    formresizer.Resize(ref myForm);
            }
            finally
            {
            }
        }
    }
}
