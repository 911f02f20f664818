/*
 * Reacts to item events on the pick order form after SAP has processed them. When a watched item
 * is changed, it loads the form into a pick order document, recalculates the edited required-item
 * line, and writes the result back. Distribution-rule edits clear that row's codes in the matrix
 * instead. Closing a form drops its entry from a static per-form state map, and resizing passes
 * the form to the restore helper and then the resizer.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Sap;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.GanttChart;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Services.Resize;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try 
            {
                // Work happens only when the value actually changed and the item is one listed in
                // itemsToValidate; other validations pass through untouched.
                if (itemEvent.ItemChanged && this.itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    // View and find modes hold no editable document data, so no recalculation is
                    // done.
                    if (form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
                        return;

                    // A fresh document object is filled from the form by LoadFromForm, so the
                    // calculations see the user's unsaved edits.
                    var pickOrder = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OOPR) as IPickOrder;
                    try
                    {
                        // Freezing stops the form redrawing while values are rewritten, and the
                        // finally block unfreezes it on every path.
                        form.Freeze(true);
                        (pickOrder as API.Core.UIUDOBean).LoadFromForm(form);
                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            (pickOrder.RequiredItems as API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                            double pickedQty = pickOrder.RequiredItems.U_PickedQty;
                            // Writing -1 first means the final assignment changes the stored value
                            // rather than repeating the one already held.
                            pickOrder.RequiredItems.U_PickedQty = -1;
                            pickOrder.RequiredItems.U_PickedQty = pickedQty;
                            (pickOrder.RequiredItems as API.Documents.PickOrder.PickOrderRequiredItems).SetBinAllocations();
                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // The form is looked up again by its UID from the application's open
                            // forms before the edited row is cleaned.
                            Form oform = this.application.Forms.Item(itemEvent.FormUID);
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(API.Core.ObjectTypes.DORBEFEN_OOPR, "porRqIMtx",
                                itemEvent.Row, oform);
                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                           (pickOrder.RequiredItems as API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                           (pickOrder.RequiredItems as API.Documents.PickOrder.PickOrderRequiredItems).SetWhsQty();
                        }

                        (pickOrder as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Any failure during recalculation ends validation with the error shown,
                        // leaving the form as the user edited it.
                        application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Returning here skips LoadToForm, so none of the recalculated values
                        // reach the form.
                        return;
                    }
                    finally
                    {
                        // This runs even after the early return above, so the form never stays
                        // frozen.
                        form.Freeze(false);
                    }
              
                }
            }
            catch (Exception er)
            {
                // The bare throw passes the exception on with its original stack trace.
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Nothing happens after form load.
            try {}
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try {
                // The map is keyed by form UID, so removing the key on close keeps entries for
                // closed forms from piling up.
                if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                    PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper flag is set, resize events are ignored entirely.
                if(this.formRestoreAdjHelper.DisableEventAfterResize == true)
                return;

                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                this.formRestoreAdjHelper.OnFormResize(form,ref itemEvent);  
                // Layout resizing is applied only to visible forms.
                if (form.Visible)
                {
                    this.formresizer.Resize(ref form);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }
    }
}
