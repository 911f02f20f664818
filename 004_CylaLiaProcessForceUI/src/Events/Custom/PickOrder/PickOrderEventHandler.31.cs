/*
 * Handles item events on the pick order form. After a watched field changes, it rebuilds the
 * document from the form, then either resets the picked quantity and bin allocations of the edited
 * required-item row or clears a row of the distribution rule matrix. It writes the document back
 * while the form is frozen. On close it removes the form's entry from a shared static dictionary
 * keyed by form UID, and on resize it passes the form to a restore helper and a resizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Services;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder.PickOrderFilling.Components;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Helpers;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.Core.SAPVersion;


namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form f = itemEvent.CurrentForm;
                // Find mode holds search criteria, not a document, so no recalculation runs.
                if (f.Mode == BoFormMode.fm_FIND_MODE)
                    return;

                var pickOrder =
                    UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.WorkAreaReceipt) as IPickOrder;
                try
                {
                    f.Freeze(true);
                    (pickOrder as UIUDOBean).LoadFromForm(f);
                    if (itemEvent.ColUID == "rqIPiQCol")
                    {
                        pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                        var picked = pickOrder.RequiredItems.U_PickedQty;
                        // Writing -1 first makes the restore of the read value an actual change
                        // rather than a write of the same value. The bin allocations for that line
                        // are then set.
                        pickOrder.RequiredItems.U_PickedQty = -1;
                        pickOrder.RequiredItems.U_PickedQty = picked;
                        (pickOrder.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                    }                    
                    else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        Form page2Form = this.application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.WorkAreaReceipt, "porRqIMtx", itemEvent.Row, page2Form);
                    }


                    (pickOrder as UIUDOBean).LoadToForm(f);
                }
                catch (Exception ex)
                {
                    // Errors go to the status bar instead of being rethrown, so the handler still
                    // returns normally after a failure.
                    this.application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // The form is frozen before loading, so it is unfrozen here on every path,
                    // including when an exception is caught and reported.
                    f.Freeze(false);
                }

            }
        }

        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Removing the entry on close stops the static dictionary from keeping state for a
            // closed form, so a later form with the same UID starts without it.
            if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))            
                    PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);                
        }

        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {

            // While the helper reports resize events as disabled, neither the helper nor the
            // resizer runs.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            Form formEventForm = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(formEventForm, ref itemEvent);

            // Hidden forms still reach the restore helper but are not laid out again.
            if(formEventForm.Visible)    
                    formresizer.Resize(ref formEventForm);


        }
    }
}
