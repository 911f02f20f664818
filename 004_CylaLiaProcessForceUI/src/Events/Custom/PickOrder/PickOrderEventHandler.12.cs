/*
 * Handles pick order form events. After a watched field changes, it rebuilds a document object
 * from the form, recalculates the edited required-item line, and writes the result back to the
 * form. It also drops per-form state when the form closes and re-lays out the form after a resize.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.WorkOrder;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.WorkCenter;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Controls;
using CylaLia.ProcessForce.API.Accessors.Extensions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.UdfEvents;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.ProcessForce.UI.Events.GenericObjectEvents;
using CylaLia.ProcessForce.UI.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    // In find mode the fields hold search criteria rather than document data, so
                    // no recalculation is done.
                    if(form.Mode == BoFormMode.fm_FIND_MODE)
                    {
                        return;
                    }
                    // The document is filled from the form on the next lines, and the changes are
                    // written back with LoadToForm at the end of the block.
                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.WorkOrder) as IPickOrder;
                    try
                    {
                        // Freezing stops the form redrawing while it is reloaded; the finally
                        // block always unfreezes it, even if an error occurs.
                        form.Freeze(true);
                        (document as UIUDOBean).LoadFromForm(form);
                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            // Matrix rows start at 1 and document lines start at 0, so row 3
                            // selects line index 2.
                            document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            double temp = document.RequiredItems.U_PickedQty;
                            // The line writes -1 and then the saved quantity back, so the final
                            // assignment always differs from the value just before it.
                            document.RequiredItems.U_PickedQty = -1;
                            document.RequiredItems.U_PickedQty = temp;

                            (document.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // The form is fetched again by its UID from the application, which is
                            // the form the matrix cleanup works on.
                            var localForm = application.Forms.Item(itemEvent.FormUID);
                            // This clears the distribution rule codes for the edited row of the
                            // required-items matrix.
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.WorkOrder, "porRqIMtx", itemEvent.Row, localForm);
                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                            document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            (document.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                        }
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // The error is shown on the status bar and not rethrown, so the event ends
                        // normally and the form stays as it was before LoadToForm.
                        application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch(Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                {
                    // The entry for this form UID is removed so that state does not outlive the
                    // form.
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
                // If the helper has turned off post-resize handling, the event is ignored.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                Form form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // Controls are only resized when the form is visible.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
