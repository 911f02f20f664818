/*
 * Reacts to item events on the pick order form after SAP Business One has processed them. When a
 * validated field changes outside find mode, the form is loaded into a pick order document object,
 * and the changed line is recalculated: picked quantity refreshes bin allocations, the
 * distribution rule column cleans the OCR codes matrix, and the other handled column refreshes
 * warehouse quantity. The object is then written back to the form. Closing a form drops its entry
 * in the add-mode state that PickOrderForm keeps per form UID, and resizing passes the form to the
 * restore and resize helpers.
 */
using CylaLia.Core.Contracts.Services.Licenses;
using CylaLia.Core.Licensing.Feature;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormsManager;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.License;
using CylaLia.ProcessForce.UI.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.PickOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.DI.RecordsControllers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only value changes on items listed in itemsToValidate are handled, so plain
                // focus moves skip the load and save round trip.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    // In find mode the fields hold search criteria rather than document data, so
                    // no recalculation is done.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                        return;
                    var iudoForm = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PfPickOrder) as IPickOrder;
                    try
                    {
                        // The form stays frozen while it is read, recalculated and written back,
                        // and the finally block unfreezes it even when a step throws.
                        form.Freeze(true);
                        (iudoForm as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            iudoForm.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            double pickedQty = iudoForm.RequiredItems.U_PickedQty;

                            // The value is set to -1 and then restored, so the second write always
                            // differs from the value before it.
                            iudoForm.RequiredItems.U_PickedQty = -1;
                            iudoForm.RequiredItems.U_PickedQty = pickedQty;
                            (iudoForm.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // The form is fetched again by FormUID because the OCR codes cleanup
                            // takes an SAPbouiCOM.Form.
                            SAPbouiCOM.Form activeForm = application.Forms.Item(itemEvent.FormUID);
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.PfPickOrder, "porRqIMtx", itemEvent.Row, activeForm);
                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                            // Selects the edited line, as in the picked quantity case, before the
                            // warehouse quantity is set for it.
                            iudoForm.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            (iudoForm.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                        }
                        (iudoForm as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the recalculation appear on the status bar and are not
                        // rethrown, so the event still completes.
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

        // Event called after application have loaded a form (just before appearing for user)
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

        // Event called after application has closed a form
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The entry is keyed by form UID, so removing it on close keeps a closed form's
                // state from being held on.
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
                // While the helper's DisableEventAfterResize flag is set, the rest of the resize
                // handling is skipped.
                if (!formRestoreAdjHelper.DisableEventAfterResize)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                    // The layout is only recalculated for a visible form.
                    if (form.Visible)
                    {
                        formresizer.Resize(ref form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
