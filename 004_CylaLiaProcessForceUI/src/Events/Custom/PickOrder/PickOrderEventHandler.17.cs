/*
 * Handles item events on the pick order form. After a watched field is validated, it loads the
 * form into a pick order document, runs that document's logic for the edited column and writes the
 * document back to the form. On close it drops this form's entry from the add-mode state kept by
 * PickOrderForm. On resize it adjusts the layout.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PickOrder;
    using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
    using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;

    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    if (itemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;
                        // Find mode holds search criteria rather than a document, so no document
                        // logic runs.
                        if (form.Mode == BoFormMode.fm_FIND_MODE)
                        {
                            return;
                        }

                        var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.POR) as IPickOrder;
                        try
                        {
                            // Freezing stops redraws while the form is read, changed and
                            // rewritten; the finally block always unfreezes it, even when an
                            // exception is rethrown.
                            form.Freeze(true);
                            (document as UIUDOBean).LoadFromForm(form);
                            if (itemEvent.ColUID == "rqIPiQCol")
                            {
                                document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                                var val = document.RequiredItems.U_PickedQty;
                                // Setting a different value first makes the next assignment of the
                                // original value a change, which the existing comment ties to
                                // validation.
                                document.RequiredItems.U_PickedQty = -1;
                                document.RequiredItems.U_PickedQty = val; // validate
                                (document.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                            }
                            else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                            {
                                // Distribution-rule columns are cleaned straight on the form's
                                // matrix. The form is then still overwritten from the document
                                // below.
                                var oForm = application.Forms.Item(itemEvent.FormUID);
                                SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.POR, "porRqIMtx", itemEvent.Row, oForm);
                            }
                            else if (itemEvent.ColUID.Equals("rqISWCCol"))
                            {
                                // After the warehouse column changes, the current line recomputes
                                // its warehouse quantity.
                                document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                                (document.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                            }
                            (document as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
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

        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The state is keyed by form UID, so removing the entry on close keeps a reused
                // UID from inheriting stale state.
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

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper has this flag set, the event is ignored entirely.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // The resizer only runs for visible forms.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
