/*
 * Handles events for the pick order form. After a changed cell is validated, it copies the form
 * into a pick order object, recalculates the edited row and writes the object back to the form.
 * When the form closes, it removes that form's entry from a dictionary shared per form by the pick
 * order form. When the form is resized, it passes the form to a restore helper and then, if the
 * form is visible, to a resizer.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PickOrder;

    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in itemsToValidate are handled; every other validate
                // event returns at once.
                if (!itemEvent.ItemChanged || !itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    return;
                }

                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // In find mode the form is left untouched, so no document is built or written
                // back.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    return;
                }

                // A fresh object is created for each event; changes made to it reach the form only
                // through the LoadToForm call at the end.
                IPickOrder pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                try
                {
                    // Freezing stops redraw while the form is read and rewritten; the finally
                    // block always unfreezes it, even when an exception is rethrown.
                    form.Freeze(true);
                    (pickOrder as UIUDOBean).LoadFromForm(form);

                    if (itemEvent.ColUID == "rqIPiQCol")
                    {
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        var pickedQty = pickOrder.RequiredItems.U_PickedQty;
                        // Assigning -1 first means the next assignment changes the value, so the
                        // same picked quantity is set again as a real change.
                        pickOrder.RequiredItems.U_PickedQty = -1;
                        pickOrder.RequiredItems.U_PickedQty = pickedQty;

                        ((pickOrder.RequiredItems as PickOrderRequiredItems)).SetBinAllocations();
                    }
                    else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        // The cleanup helper gets the form looked up again by its UID, not the
                        // form used above.
                        var localForm = application.Forms.Item(itemEvent.FormUID);
                        UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler
                            .CleanOcrCodesMatrix(ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, localForm);
                    }
                    else if (itemEvent.ColUID.Equals("rqISWCCol"))
                    {
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        ((pickOrder.RequiredItems as PickOrderRequiredItems)).SetWhsQty();
                    }

                    (pickOrder as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception) { throw; }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Entries are keyed by form UID, so removing this one on close stops it from
                // outliving the form.
                if (Forms.Custom.PickOrder.PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                {
                    Forms.Custom.PickOrder.PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's flag is set, all resize handling is skipped.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }

                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // The resizer runs only for visible forms; the restore helper above runs either
                // way.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
