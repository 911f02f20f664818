/*
 * Recalculates pick order data after edits on the pick order form, and tidies up after close and
 * resize events. After a changed value in a listed item is validated, the form is loaded into a
 * pick order document, the edited required-item line is recalculated, and the document is written
 * back to the form. Close events remove the form's key from a static dictionary shared by UID, and
 * resize events go to restore and resize helpers.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Validations that changed nothing, or that come from items not in itemsToValidate,
            // are ignored.
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                var currentForm = itemEvent.CurrentForm;
                // No recalculation happens while the form is in find mode.
                if (currentForm.Mode == BoFormMode.fm_FIND_MODE)
                    return;

                var filler = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                try
                {
                    // The form is frozen while the document is loaded, changed and written back,
                    // so it repaints once; the finally block always unfreezes it, even when an
                    // exception is thrown.
                    currentForm.Freeze(true);
                    (filler as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    if (itemEvent.ColUID == "rqIPiQCol")
                    {
                        // Matrix rows count from 1 and document lines from 0, so row 3 selects
                        // line index 2.
                        filler.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        var pickedQty = filler.RequiredItems.U_PickedQty;
                        // The quantity is briefly set to -1 and then restored, so the last
                        // assignment always differs from the value before it, even when the picked
                        // quantity itself is unchanged.
                        filler.RequiredItems.U_PickedQty = -1.0d;
                        filler.RequiredItems.U_PickedQty = pickedQty;
                        (filler.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                    }
                    else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        // This branch cleans the matrix on the UI form fetched by its UID, yet the
                        // loaded document is still written back to the form afterwards.
                        Form f = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, f);
                    }
                    else if (itemEvent.ColUID.Equals("rqISWCCol"))
                    {
                        filler.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        (filler.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                    }
                    (filler as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                }
                catch (Exception ex)
                {
                    // Errors become a short status bar message and are not passed on; in that case
                    // the document is not written back to the form.
                    application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The closed form's entry is removed so the static dictionary keeps no key for a
                // form that no longer exists.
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
            // The helper's flag can turn off all handling after a resize.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            var currentForm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(currentForm, ref itemEvent);
            // The resizer is only applied to visible forms.
            if (currentForm.Visible)
                formresizer.Resize(ref currentForm);
        }
    }
}
