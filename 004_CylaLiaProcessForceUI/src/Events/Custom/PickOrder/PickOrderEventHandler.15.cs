/*
 * Reacts to events of the pick order form registered under the given event key. When a watched
 * item changes, the whole form is loaded into a fresh pick order document, the affected
 * required-items line is recalculated, and the document is written back to the form while the form
 * is frozen. Closing a form drops its entry from the per-form add-mode state kept by the form
 * class. Resizing reruns restore adjustment and, for visible forms, the layout resizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
        #region public events

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in itemsToValidate are handled; every other validation
                // passes through untouched.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form currentSapForm = itemEvent.CurrentForm;
                    // Find mode holds search criteria rather than a document, so nothing is loaded
                    // or recalculated.
                    if (currentSapForm.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        return;
                    var pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPickOrder) as IPickOrder;
                    try
                    {
                        // Freezing covers the load, recalculation and write-back; the finally
                        // block unfreezes the form even when a step throws.
                        currentSapForm.Freeze(true);
                        (pickOrder as UIUDOBean).LoadFromForm(currentSapForm);
                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            var qty = pickOrder.RequiredItems.U_PickedQty;
                            // Assigning -1 and then the saved value leaves the quantity as it was,
                            // but runs the setter with the original value after a different one.
                            pickOrder.RequiredItems.U_PickedQty = -1;
                            pickOrder.RequiredItems.U_PickedQty = qty;
                            ((PickOrderRequiredItems) pickOrder.RequiredItems).SetBinAllocations();

                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") &&
                                 itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // The distribution rule cleanup works on the form looked up by its
                            // UID, not on the loaded pick order document.
                            var form = base.application.Forms.Item(itemEvent.FormUID);
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.ptPickOrder,
                                "porRqIMtx",
                                itemEvent.Row, form);
                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                            // Same row-to-line conversion as the picked quantity column, before
                            // the warehouse quantity is recalculated.
                            pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            ((PickOrderRequiredItems)pickOrder.RequiredItems).SetWhsQty();
                        }
                        (pickOrder as UIUDOBean).LoadToForm(currentSapForm);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        currentSapForm.Freeze(false);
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
                // Checked first so closing a form that never recorded add-mode state does nothing.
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
                // When the restore helper disables post-resize handling, neither the helper nor
                // the layout resizer runs.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // Hidden forms skip the layout resizer, though the restore helper has already seen
                // the resize.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion public events
    }
}
