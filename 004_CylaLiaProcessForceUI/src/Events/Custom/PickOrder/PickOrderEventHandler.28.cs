/*
 * Handles SAP Business One item events for the pick order form and replaces some standard
 * choose-from-list lookups with custom selection forms. Closing a form drops that form's entry
 * from the add-mode switch dictionary shared through PickOrderForm. Resizing goes through shared
 * helper fields. For the distribution rule, BOM revision and item lookups, the handler opens its
 * own selector and cancels the standard list. For the item lookup, the selected row is stored per
 * form in SubstituteRowNo.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Resources.ItemDetails;
using CylaLia.ProcessForce.API.Tools;
using static CylaLia.ProcessForce.API.Tools.SubstituteTools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using SAPbouiCOM;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

[assembly: Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.*")]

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
            // Removing the entry keyed by form UID keeps a later form with the same UID from
            // inheriting this form's add-mode state.
            if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
                PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper's flag is set, the restore adjustment and the resize are both
            // skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The layout is recalculated only when the form is visible; the restore adjustment
            // above runs either way.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            if (cflEvent.ChooseFromListUID == "CFL_Ocr_Code") //Distribution Rule
            {
                // A zero result opens the custom distribution rule selector and cancels the
                // standard list. Any other value leaves the standard list to open.
                if (DistributionRules.UseMultiDimensions() == 0)
                {
                    OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                    this.SetBubbleEvent(false, "");
                }
                else
                    DistributionRules.UseMultiDimensions();
            }

            if (cflEvent.ChooseFromListUID == "CFL_Item_Code2") //Item BOM Revision
            {
                // The event row is 1-based and the data source offset is 0-based, so row 3 reads
                // offset 2.
                string itemCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_POR1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                if (!string.IsNullOrEmpty(itemCode))
                {
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                    // The query template receives four translated status labels and then the item
                    // code. Single quotes in the code are doubled, so O'Ring becomes O''Ring
                    // inside the SQL literal.
                    DataSelectorForm.DataTable = string.Format(QueryResourceManager.GetResurce("GetItemRevisionsWithStatuses"), Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT"), Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO"), Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG"), Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS"), itemCode.Replace("'", "''"));
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.GridCaptions = new string[3] { Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"), Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"), Translation.GetTranslatedMessage("DORBEFEN_IDT_Status") };
                    DataSelectorForm.OpenForm(cflEvent.ChooseFromListUID, itemEvent, true);
                }
                // The standard list is cancelled even when the row has no item code, in which case
                // nothing opens.
                this.SetBubbleEvent(false);
            }

            if (cflEvent.ChooseFromListUID == "CFL_Item_Code")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The document is filled from the form's current data, not from the database,
                    // so unsaved edits are included.
                    IPickOrder pickOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
                    ((UIUDOBean)pickOrder).LoadFromForm(form);
                    pickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    // Returning from inside the try still runs the finally block, so a line that
                    // already has an issued quantity gets neither the standard list nor the
                    // substitute selector.
                    if (pickOrder.RequiredItems.U_IssuedQty > 0)
                        return;
                    Substitute origSubstituteData = SubstituteTools.GetOriginalItemData(string.Empty, pickOrder.RequiredItems.U_BaseEntry, pickOrder.RequiredItems.U_BaseLineNo, pickOrder.RequiredItems.U_BaseRef);
                    if (string.IsNullOrEmpty(origSubstituteData.ItemCode))
                        return;
                    var baseDocData = SubstituteTools.GetBaseDocumentData(string.Empty, pickOrder.RequiredItems.U_BaseEntry);
                    (string ItemCode, string RevisionCode) = baseDocData;
                    if (string.IsNullOrEmpty(ItemCode))
                        return;
                    List<Substitute> substituteItemslist = SubstituteTools.GetSubstituteData(string.Empty, origSubstituteData, ItemCode, RevisionCode, pickOrder.RequiredItems.U_BaseEntry, pickOrder.RequiredItems.U_BaseLineNo, pickOrder.RequiredItems.U_BaseRef);
                    // Finding no substitutes shows a message naming the original item, and nothing
                    // opens.
                    if (substituteItemslist.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PickOrder_ThereAreNoSubstitutesDefinedForThisItemOrTheyAreNoAvailableInWarehouse", origSubstituteData.ItemCode);
                        return;
                    }
                    // The original item is appended after its substitutes so it is offered as a
                    // choice alongside them.
                    substituteItemslist.Add(origSubstituteData);

                    OpenDataSelectorForm(form, substituteItemslist, origSubstituteData.WarehouseCode, cflEvent.ChooseFromListUID, itemEvent);

                    // The 0-based row is stored per form unique ID, overwriting any earlier entry
                    // for the same form.
                    string uid = form.UniqueID;
                    if (SubstituteRowNo.ContainsKey(uid))
                        SubstituteRowNo[uid] = itemEvent.Row - 1;
                    else
                        SubstituteRowNo.Add(uid, itemEvent.Row - 1);
                }
                finally
                {
                    // The standard list is cancelled on every path, including early returns and
                    // exceptions, and the COM form reference is released afterwards.
                    this.SetBubbleEvent(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
