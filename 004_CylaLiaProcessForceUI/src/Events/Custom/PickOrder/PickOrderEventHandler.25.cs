/*
 * Recalculates pick order data when watched fields on the form change, and tidies per-form state
 * when the form is closed or resized. When a watched item's value changes outside find mode, the
 * handler builds a pick order document and loads it from the form. It then recalculates the
 * touched row (picked quantity and bin allocations, distribution rule codes, or warehouse
 * quantity) and writes the document back while the form is frozen. Closing a form drops its entry
 * from a dictionary keyed by form UID on PickOrderForm. Resizing defers to the shared restore and
 * resize helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PostSharp.Patterns.Diagnostics;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// Handles item events for the form type registered as "DORBEFEN_PickOrder"; each handler rethrows
    /// anything its own body raises.
    /// </summary>
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            IPickOrder pickOrder;
            try
            {
                // Only a changed value in an item listed in itemsToValidate triggers
                // recalculation; every other validation passes through untouched.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    form = itemEvent.CurrentForm;

                    // In find mode the form holds search criteria rather than a document, so
                    // nothing is loaded or recalculated.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                        return;

                    pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPickOrder) as IPickOrder;
                    // Errors while recalculating are shown on the status bar, and a failed change
                    // leaves the form as it was.
                    try
                    {
                        // Freezing stops redrawing while the document is read and rewritten, and
                        // the finally block unfreezes the form even when recalculation throws.
                        form.Freeze(true);
                        (pickOrder as UIUDOBean).LoadFromForm(form);

                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            var quantity = pickOrder.RequiredItems.U_PickedQty;
                            // Assigning -1 before restoring the read value makes the final
                            // assignment a change from -1 rather than a repeat of the same
                            // quantity.
                            pickOrder.RequiredItems.U_PickedQty = -1;
                            pickOrder.RequiredItems.U_PickedQty = quantity;
                            (pickOrder.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // This branch works on the live form, fetched again by its UID,
                            // instead of through the loaded document.
                            var ocrForm = application.Forms.Item(itemEvent.FormUID);
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.udoPickOrder, "porRqIMtx", itemEvent.Row, ocrForm);
                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                            pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            (pickOrder.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                        }

                        (pickOrder as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // The message is shown briefly as an error, and LoadToForm is skipped, so
                        // any partial recalculation never reaches the form.
                        application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A form whose UID never got an entry is skipped, so closing it leaves the
                // dictionary as it was.
                if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                {
                    PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper has disabled post-resize handling, neither helper runs.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                var form = itemEvent.CurrentForm;

                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The resizer only runs for visible forms; hidden ones still go through the
                // restore helper.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
