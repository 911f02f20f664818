/*
 * Handles item events on the pick order form. After a validated change in a listed item, it loads
 * the pick order document from the form and recalculates the affected required-item line. It then
 * writes the document back, all while the form is frozen. On close it drops the form's entry from
 * a static dictionary keyed by form UID, and on resize it adjusts the layout.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.Core;
using CustomPickOrder = CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
    class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed values in the listed items are handled; any other validation passes
            // through untouched.
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Find mode is skipped, since the form then holds search criteria rather than a
                // document to recalculate.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                    return;
                IPickOrder pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPickOrder) as IPickOrder;
                try
                {
                    // The form stays frozen while the document is read from and written back to
                    // it; the finally block always unfreezes it, even when an exception is
                    // raised.
                    form.Freeze(true);
                    (pickOrder as UIUDOBean).LoadFromForm(form);
                    if (itemEvent.ColUID == "rqIPiQCol")
                    {
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        // The picked quantity is kept so that the same value can be written back
                        // after the forced change.
                        double qty = pickOrder.RequiredItems.U_PickedQty;
                        pickOrder.RequiredItems.U_PickedQty = -1; // To trigger the event change
                        pickOrder.RequiredItems.U_PickedQty = qty;
                        (pickOrder.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                    }
                    else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        // For the distribution-rule column, the shared handler clears the changed
                        // row's codes in the matrix on the form looked up by its UID.
                        var frm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.udoPickOrder, "porRqIMtx", itemEvent.Row, frm);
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
                    // Errors appear as a short status-bar message and are not rethrown, so the
                    // event returns normally.
                    application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Removes the closed form's entry so the static dictionary keeps no entries for forms
            // that are gone.
            if (CustomPickOrder.PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
            {
                CustomPickOrder.PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returns early when the helper flags resize events to be ignored.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            SAPbouiCOM.Form Form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(Form, ref itemEvent);
            // Controls are resized only while the form is visible.
            if (Form.Visible)
            {
                formresizer.Resize(ref Form);
            }
        }
    }
}
