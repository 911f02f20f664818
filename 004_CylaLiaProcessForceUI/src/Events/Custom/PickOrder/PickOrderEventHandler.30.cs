/*
 * Handles item events for the pick order form. After a changed cell listed in itemsToValidate is
 * validated, the form is loaded into a fresh pick order document. The document then either re-sets
 * the picked quantity and bin allocations or has that row's distribution codes cleaned, and is
 * written back to the form. Because the document is rebuilt from the form each time, the form is
 * the only state kept between calls. Closing drops the form's add-mode entry, and resizing adjusts
 * the layout.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var frm = itemEvent.CurrentForm;
                    // In find mode the fields hold search criteria rather than a document, so no
                    // round trip is done.
                    if (frm.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        return;
                    var porDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_PickOrder) as IPickOrder;
                    try
                    {
                        // Freezing stops repainting while the document is read and written back;
                        // the finally block always unfreezes, even when loading fails.
                        frm.Freeze(true);
                        (porDoc as UIUDOBean).LoadFromForm(frm);

                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            ((IUDOChildBean)porDoc.RequiredItems).SetCurrentLine(itemEvent.Row - 1);
                            double temp = porDoc.RequiredItems.U_PickedQty;
                            // The quantity is overwritten with -1 and then restored, ending
                            // unchanged but assigned twice before bin allocations are set.
                            porDoc.RequiredItems.U_PickedQty = -1;
                            porDoc.RequiredItems.U_PickedQty = temp;
                            (porDoc.RequiredItems as CylaLia.ProcessForce.API.Documents.PickOrder.PickOrderRequiredItems).SetBinAllocations();
                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // Delegates to the distribution-rule handler for the edited row of
                            // porRqIMtx.
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.PF_PickOrder, "porRqIMtx", itemEvent.Row, application.Forms.Item(itemEvent.FormUID) as SAPbouiCOM.Form);
                        }
                        (porDoc as UIUDOBean).LoadToForm(frm);
                    }
                    catch (Exception)
                    {
                        // A bare throw keeps the original stack trace.
                        throw;
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done on load.
        /// </summary>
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
                // Entries are keyed by form UID; removing them on close keeps closed forms from
                // accumulating and a reused UID from finding old state.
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
                // Resize handling is skipped while the helper reports it disabled.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                var frm = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
                // The resizer only runs on visible forms.
                if (frm.Visible)
                    formresizer.Resize(ref frm);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
