/*
 * Handles item events for pick order forms. After a watched field validates, it copies the form
 * into a new pick order document object, reruns the calculation tied to the changed matrix column,
 * and writes the result back to the form. On close, it drops the form's entry from a per-form
 * state dictionary. On resize, it passes the work to restore and layout helpers, which are fields
 * not declared here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in itemsToValidate go further; every other validation
                // passes through untouched.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    // In find mode the form holds search criteria rather than a document, so
                    // nothing is recalculated.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                        return;

                    // A fresh document object is built on each validation, and the form is its
                    // only data source.
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    try
                    {
                        // Freezing stops the form redrawing while the bean reads and writes it;
                        // the finally block always unfreezes, even when an error is reported.
                        form.Freeze(true);

                        ((UIUDOBean)doc).LoadFromForm(form);
                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            ((IUDOChildBean)doc.RequiredItems).SetCurrentLine(itemEvent.Row - 1);
                            // The quantity is set to -1 and then restored, so its setter always
                            // runs with a value different from the stored one before the bin
                            // allocations are recomputed.
                            double qty = doc.RequiredItems.U_PickedQty;
                            doc.RequiredItems.U_PickedQty = -1;
                            doc.RequiredItems.U_PickedQty = qty;
                            (doc.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // The form is looked up again by FormUID and passed to the
                            // distribution rule handler with the edited row.
                            var frm = this.application.Forms.Item(itemEvent.FormUID);
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.PickOrder, "porRqIMtx",
                            itemEvent.Row, frm);
                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                            ((IUDOChildBean)doc.RequiredItems).SetCurrentLine(itemEvent.Row - 1);
                            (doc.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                        }
                        ((UIUDOBean)doc).LoadToForm(form);
                    }
                    catch (System.Exception ex)
                    {
                        // Errors go to the status bar and are not rethrown. LoadToForm is then
                        // skipped, so the form keeps what the user entered.
                        this.application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The key is checked first, so closing a form that never stored state is harmless.
                if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                {
                    PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The helper can switch off this handler while its flag is set.
                if (formRestoreAdjHelper.DisableEventAfterResize) return;
                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The layout is recalculated only for a visible form.
                if (form.Visible) formresizer.Resize(ref form);
            }
            catch
            {
                throw;
            }
        }
    }
}
