/*
 * Handles item events for a pick order form. After a watched item changes outside find mode, the
 * form is loaded into a pick order document object. Depending on the column, the code then
 * recalculates the row's picked quantity and bin allocations, recalculates its warehouse quantity,
 * or cleans the distribution rule codes. The document is then written back to the form. Closing
 * the form drops its entry from the shared add-mode state, and resizing hands the layout to the
 * restore and resize helpers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in itemsToValidate are processed; any other validate
                // event passes through untouched.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    // In find mode the form holds search criteria, so no recalculation is done.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                        return;
                    // The document starts empty and gets its values only from the LoadFromForm
                    // call below.
                    var myForm = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PickOrder) as CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder;

                    try
                    {
                        // Freezing stops redraws while the form is read and rewritten, and the
                        // finally block unfreezes it even when a step throws.
                        form.Freeze(true);
                        (myForm as API.Core.UIUDOBean).LoadFromForm(form);

                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            myForm.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            var oldQty = myForm.RequiredItems.U_PickedQty;
                            // Assigning -1 first makes the later assignment of the saved value
                            // differ from the current value, so logic in the setter that runs on a
                            // change sees one.
                            myForm.RequiredItems.U_PickedQty = -1;
                            myForm.RequiredItems.U_PickedQty = oldQty;

                            (myForm.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // The cleanup works on the form looked up by its UID rather than on
                            // itemEvent.CurrentForm.
                            var currentForm = application.Forms.Item(itemEvent.FormUID);
                            Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(API.Core.ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, currentForm);
                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                            // Same 1-to-0 row offset as for the picked quantity column.
                            myForm.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            (myForm.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                        }

                        (myForm as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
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
                    // Entries are keyed by form UID, so a closed form leaves no stale state for a
                    // later form that gets the same UID.
                    PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's DisableEventAfterResize flag is set, the resize event is
                // ignored.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // The resizer runs only on a visible form, while the restore helper runs on every
                // handled resize.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }
    }
}
