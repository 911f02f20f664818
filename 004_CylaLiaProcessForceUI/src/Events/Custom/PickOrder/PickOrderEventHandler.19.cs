/*
 * Reacts to events on the pick order form after SAP Business One has handled them. When a watched
 * matrix cell changes, it copies the form into a blank pick order document, recalculates the
 * edited line, and writes the document back while the form is frozen. On load, it restores layout
 * adjustments by form title. On close, it drops the form's entry from a static dictionary keyed by
 * form UID. On resize, it hands the form to the restore helper and then to the resizer.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.BusinessLogic.Documents.PickList;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.StatusManager;
using CylaLia.ProcessForce.Common;
using CylaLia.ProcessForce.Forms.Document.PickOrder;
using CylaLia.ProcessForce.Forms.Document.Helpers;
using CylaLia.ProcessForce.Reporting.DataSources;
using CylaLia.ProcessForce.StatusManager;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Others;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PostSharp.Patterns.Diagnostics;
using ApiObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in itemsToValidate go further; unchanged or unlisted
                // items fall through without touching the form.
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    // In find mode the fields hold search criteria, not document data, so no
                    // recalculation is done.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                        return;
                    // The empty key gives a blank document that LoadFromForm then fills entirely
                    // from the form's current contents.
                    var pickOrder = UdoFactoryClass.CreateDocument(String.Empty, ApiObjectTypes.PickOrder) as IPickOrder;
                    try
                    {
                        // Freezing keeps the form from redrawing while the bean is loaded and
                        // written back; the finally block always unfreezes it, even when an
                        // exception is thrown.
                        form.Freeze(true);
                        (pickOrder as UIUDOBean).LoadFromForm(form);
                        if (itemEvent.ColUID == "rqIPiQCol")
                        {

                            pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            var tmp = pickOrder.RequiredItems.U_PickedQty;
                            // The two assignments leave the picked quantity as it was, but the -1
                            // in between means the final assignment always sets a value different
                            // from the current one.
                            pickOrder.RequiredItems.U_PickedQty = -1;
                            pickOrder.RequiredItems.U_PickedQty = tmp;

                            (pickOrder.RequiredItems as PickOrderRequiredItems).SetBinAllocations();

                        }
                        else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                        {
                            // The distribution rule codes are cleaned on the form fetched by its
                            // UID. LoadToForm below still writes the whole document back
                            // afterwards.
                            var frm = application.Forms.Item(itemEvent.FormUID);
                            SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ApiObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, frm);

                        }
                        else if (itemEvent.ColUID.Equals("rqISWCCol"))
                        {
                            // Recomputes the warehouse quantity for the edited line after its
                            // warehouse column changed.
                            pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            (pickOrder.RequiredItems as PickOrderRequiredItems).SetWhsQty();
                        }
                        (pickOrder as UIUDOBean).LoadToForm(form);

                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // Unfreezing here runs even on exceptions, so a failed recalculation never
                        // leaves the form frozen.
                        form.Freeze(false);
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
                // Layout adjustments are looked up by the form's title, not its UID.
                PickOrderForm.RestoreAdjust(itemEvent.CurrentForm.Title);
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
                if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                {
                    // The entry is removed after the form closes, so the static dictionary does
                    // not keep state for this UID.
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
                // While the helper sets this flag, all resize handling is skipped, including the
                // resizer.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                var form = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if (form.Visible)
                {
                    // Hidden forms are not laid out; only visible ones are passed to the resizer.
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
