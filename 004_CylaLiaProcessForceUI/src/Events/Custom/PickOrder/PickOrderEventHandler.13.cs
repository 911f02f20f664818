/*
 * Handles validation, close and resize events for the form named in the EnableEvent attribute.
 * When an item in itemsToValidate has changed, it loads a pick order document from the form,
 * updates the affected row according to the changed column, and writes the document back while the
 * form is frozen. Errors go to the status bar instead of propagating. Closing a form drops its
 * entry from PickOrderForm.FirstSwitchOfAddModeState, and resizing passes through
 * formRestoreAdjHelper and then formresizer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.FromHelpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                // In find mode nothing is recalculated, and the form is left exactly as the user
                // entered it.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                {
                    return;
                }

                var document =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPickOrder) as IPickOrder;

                try
                {
                    // The form stays frozen while the document is loaded, changed and written
                    // back, and the finally block always unfreezes it, even when an exception is
                    // raised.
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);
                    // The first and third branches test only the column, so they fire for any
                    // validated item that has that column.
                    if (itemEvent.ColUID == "rqIPiQCol")
                    {
                        document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        var qty = document.RequiredItems.U_PickedQty;
                        // The quantity is assigned -1 and then its original value, so any setter
                        // logic that reacts only to a changed value runs while the line keeps its
                        // quantity.
                        document.RequiredItems.U_PickedQty = -1;
                        document.RequiredItems.U_PickedQty = qty;
                        (document.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                    }
                    else if (itemEvent.ItemUID.Equals("porRqIMtx") &&
                             itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        // The form is fetched again by UID through the application rather than
                        // reusing CurrentForm.
                        var oForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.pfPickOrder,
                            "porRqIMtx", itemEvent.Row, oForm);
                    }
                    else if (itemEvent.ColUID.Equals("rqISWCCol"))
                    {
                        document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        (document.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                    }

                    (document as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // On error the document is not written back, so the form keeps what was
                    // already in it.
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
            // The dictionary is keyed by form UID, so a closed form leaves no state behind.
            if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
            {
                PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper has this flag set, resize handling is skipped entirely.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize((Form) form, ref itemEvent);

            // Controls are laid out only when the form is visible.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }
    }
}
