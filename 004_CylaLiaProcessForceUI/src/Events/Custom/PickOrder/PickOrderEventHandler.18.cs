/*
 * Handles UI item events for the pick order form. When a tracked item changes outside find mode,
 * it builds a pick order document from the form, recalculates by the edited column, and writes the
 * result back while the form is frozen. Closing a form removes its entry from the pick order
 * form's per-form state. Resizing goes first through the restore-adjust helper and then, for
 * visible forms, through the resizer.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in itemsToValidate are recalculated; all other
                // validate events pass through untouched.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    // Find mode holds search criteria rather than a document, so nothing is loaded
                    // or recalculated.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                        return;
                    // Any exception from here on, including a failed cast leaving obj null, is
                    // caught by the inner catch, so a failed recalculation leaves the form as
                    // it was and the error is shown on the status bar.
                    var obj = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder) as IPickOrder;
                    try
                    {
                        // Freezing lets the reload repaint once; the finally block unfreezes even
                        // when recalculation fails.
                        form.Freeze(true);
                        obj.LoadFromForm(form);
                        if (itemEvent.ColUID == "rqIPiQCol")
                        {
                            obj.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            var val = obj.RequiredItems.U_PickedQty;
                            // Assigning -1 and then the original value makes the final assignment
                            // always differ from the one before it.
                            obj.RequiredItems.U_PickedQty = -1;
                            obj.RequiredItems.U_PickedQty = val;
                            obj.RequiredItems.SetBinAllocations();
                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            Form sbouiform = application.Forms.Item(itemEvent.FormUID);
                            // This column is cleaned directly on the live form by the static
                            // helper rather than through the document object.
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(API.Core.ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, sbouiform);
                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                            obj.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            obj.RequiredItems.SetWhsQty();
                        }
                        // Runs for every handled column, including ones that match no branch
                        // above, so the form always shows the document's state.
                        obj.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch only rethrows, so errors outside the inner block reach the
                // caller unchanged.
                throw;
            }
        }

        [Log]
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

        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Entries are keyed by form UID; removing them on close stops state from a closed
                // form lingering.
                if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                {
                    PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return;
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper sets this flag, resize events are ignored entirely.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
                Form UIForm = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(UIForm, ref itemEvent);
                // Hidden forms still update the restore helper but skip layout.
                if (UIForm.Visible)
                {
                    formresizer.Resize(ref UIForm);
                }

                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
