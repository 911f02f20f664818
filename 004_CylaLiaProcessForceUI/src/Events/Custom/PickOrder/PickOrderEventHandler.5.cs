/*
 * Handles item events for the pick order form: it clears per-form state when a form closes,
 * re-lays out the form after a resize, and takes over choose-from-list lookups. For the item-code
 * lookup, it loads the form into a pick order document and reads the clicked required-item line.
 * If nothing has been issued on that line, it gathers substitutes for the line's base document and
 * opens a selector listing them together with the original item. The clicked line index is then
 * kept in SubstituteRowNo, keyed by the form's unique ID.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{

    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // FirstSwitchOfAddModeState is keyed by form UID, so removing the entry on close keeps
            // the shared dictionary from holding closed forms.
            if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
            {
                PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The restore helper can suppress resize handling, and the resizer runs only for
            // visible forms.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            if (cflEvent.ChooseFromListUID == "CFL_Ocr_Code")
            {
                // A result of 0 replaces the standard lookup with the custom distribution rule
                // selector and cancels the default list.
                if (DistributionRules.UseMultiDimensions() == 0)
                {
                    OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                    SetBubbleEvent(false, "");
                }
                else
                {
                    DistributionRules.UseMultiDimensions();
                }
            }

            if (cflEvent.ChooseFromListUID == "CFL_Rev_Code")
            {
                // The revision list is filtered using the item code column "rqIItCCol" of the same
                // row.
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(itemEvent.CurrentForm, cflEvent.ChooseFromListUID, itemEvent.ItemUID, "rqIItCCol", itemEvent.Row);
            }

            if (cflEvent.ChooseFromListUID == "CFL_Item_Code")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    IPickOrder pickOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
                    (pickOrder as UIUDOBean).LoadFromForm(form);
                    ((IUDOChildBean)pickOrder.RequiredItems).SetCurrentLine(itemEvent.Row - 1);

                    // A line with any issued quantity keeps its item. Because of the finally
                    // block, the default list is still cancelled, so nothing opens.
                    if (pickOrder.RequiredItems.U_IssuedQty > 0d)
                    {
                        return;
                    }

                    SubstituteTools.Substitute originalItem = SubstituteTools.GetOriginalItemData(string.Empty, pickOrder.RequiredItems.U_BaseEntry, pickOrder.RequiredItems.U_BaseLineNo, pickOrder.RequiredItems.U_BaseRef);
                    // Without original item data or a base document item, no substitution is
                    // offered.
                    if (string.IsNullOrEmpty(originalItem.ItemCode))
                    {
                        return;
                    }

                    Tuple<string, string> baseDocumentData = SubstituteTools.GetBaseDocumentData(string.Empty, pickOrder.RequiredItems.U_BaseEntry);
                    var baseItem = new { ItemCode = baseDocumentData.Item1, RevisionCode = baseDocumentData.Item2 };
                    if (string.IsNullOrEmpty(baseItem.ItemCode))
                    {
                        return;
                    }

                    List<SubstituteTools.Substitute> substitutes = SubstituteTools.GetSubstituteData(string.Empty, originalItem, baseItem.ItemCode, baseItem.RevisionCode, pickOrder.RequiredItems.U_BaseEntry, pickOrder.RequiredItems.U_BaseLineNo, pickOrder.RequiredItems.U_BaseRef);
                    if (substitutes.Count == 0)
                    {
                        // The original item code fills the message's placeholder.
                        StatusBarTools.DisplayMessage("DORBEFEN_PickOrder_ThereAreNoSubstitutesDefinedForThisItemOrTheyAreNoAvailableInWarehouse", new object[] { originalItem.ItemCode });
                        return;
                    }

                    // The original item is appended last so the selector also offers it as a
                    // choice.
                    substitutes.Add(originalItem);
                    OpenDataSelectorForm(form, substitutes, originalItem.WarehouseCode, cflEvent.ChooseFromListUID, itemEvent);

                    string formUniqueID = form.UniqueID;
                    // The 0-based line index is overwritten on each lookup, so only the latest row
                    // per form is kept.
                    if (SubstituteRowNo.ContainsKey(formUniqueID))
                    {
                        SubstituteRowNo[formUniqueID] = itemEvent.Row - 1;
                    }
                    else
                    {
                        SubstituteRowNo.Add(formUniqueID, itemEvent.Row - 1);
                    }
                }
                finally
                {
                    // This runs on every path, including early returns, so the standard
                    // choose-from-list never opens for item codes, and the COM form reference is
                    // released.
                    SetBubbleEvent(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }

}
