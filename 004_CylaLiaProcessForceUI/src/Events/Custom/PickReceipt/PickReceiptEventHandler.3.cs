/*
 * Handles choose-from-list events on the pick receipt form before the standard list opens, and
 * gives three lists their own behaviour. For the distribution rule list in single-dimension mode,
 * it either writes the codes gathered from the matrix straight into the row or opens a separate
 * rule selection form seeded with that row's five codes. For the item list, it loads the form into
 * a pick receipt document and gathers substitute candidates for the chosen required-item row. It
 * then opens a selector and records that row in SubstituteRowNo, keyed by form.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using BaseForm = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the standard list opens. SetBubbleEvent(false) cancels the default list
        /// wherever a custom form takes its place.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;

            if (cfl.ChooseFromListUID == "CFL_Ocr_Code")
            {
                // A result of 0 selects the single-dimension handling. Only then is the custom
                // selection form used and the standard list cancelled.
                if (CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules
                        .UseMultiDimensions() == 0) //old handling logic
                {
                    OpenSelectDistributionRuleForm(cfl.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                    base.SetBubbleEvent(false, "");
                }
                else
                {
                    CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                }
            }

            if (cfl.ChooseFromListUID == "CFL_Rev_Code")
            {
                // Only sets conditions on the revision list from the event row and column
                // rqIItCCol. Bubbling stays on, so the standard list still opens.
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(itemEvent.CurrentForm, cfl.ChooseFromListUID, itemEvent.ItemUID, "rqIItCCol", itemEvent.Row);
            }

            if (cfl.ChooseFromListUID == "CFL_Item_Code")
            {
                // open substitutes form

                BaseForm form = itemEvent.CurrentForm;

                // The finally block cancels bubbling and releases the form COM object on every
                // path, including each early return, so the standard item list never opens.
                try
                {
                    IPickReceipt pickReceipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptPickReceipt);
                    (pickReceipt as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    pickReceipt.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    // Once any quantity has been picked, no substitute choice is offered. The
                    // return still passes through the finally block.
                    if (pickReceipt.RequiredItems.U_PickedQty > 0)
                    {
                        //can't choose substitute when there is pick qty already
                        return;
                    }
                    //get basedoc/basedocrow
                    var origItem = SubstituteTools.GetOriginalItemData(string.Empty, pickReceipt.RequiredItems.U_BaseEntry, pickReceipt.RequiredItems.U_BaseLineNo, pickReceipt.RequiredItems.U_BaseRef);
                    // With no original item found for the base entry, line and reference, there is
                    // nothing to substitute.
                    if (String.IsNullOrEmpty(origItem.ItemCode))
                    {
                        return;
                    }

                    //get itemcode/revcode
                    var basedocitem = SubstituteTools.GetBaseDocumentData(string.Empty, pickReceipt.RequiredItems.U_BaseEntry);
                    var baseDocumentData = new { ItemCode = basedocitem.Item1, RevisionCode = basedocitem.Item2 };

                    if (String.IsNullOrEmpty(baseDocumentData.ItemCode))
                    {
                        return;
                    }

                    //get candidates list
                    var candidates = SubstituteTools.GetSubstituteData(String.Empty, origItem, baseDocumentData.ItemCode, baseDocumentData.RevisionCode, pickReceipt.RequiredItems.U_BaseEntry, pickReceipt.RequiredItems.U_BaseLineNo, pickReceipt.RequiredItems.U_BaseRef);
                    // An empty candidate list shows a status bar message naming the original item
                    // code, and no selector opens.
                    if (candidates.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PickOrder_ThereAreNoSubstitutesDefinedForThisItemOrTheyAreNoAvailableInWarehouse", new object[] { origItem.ItemCode });
                        return;
                    }
                    // The original item is appended after the substitutes so the selector also
                    // offers it.
                    candidates.Add(origItem); //add original item also

                    OpenDataSelectorForm(form, candidates, origItem.WarehouseCode, cfl.ChooseFromListUID, itemEvent);

                    // Stores the zero-based row under the form's unique ID and overwrites any
                    // earlier entry for the same form, so one row is held per open form.
                    string key = form.UniqueID;
                    if (SubstituteRowNo.ContainsKey(key))
                        SubstituteRowNo[key] = itemEvent.Row - 1;
                    else
                        SubstituteRowNo.Add(key, itemEvent.Row - 1);
                }
                finally
                {
                    base.SetBubbleEvent(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }


        /// <summary>
        /// Either fills the row's codes directly from the matrix or opens the rule selection form.
        /// It links that form back to this one through the BaseFormDS, BaseRowDS and BaseObjDS data
        /// sources.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var frm = application.Forms.Item(ParentForm);
            if (frm != null)
            {
                var OcrCodes = CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);

                bool insertFlag = false;
                // Direct insertion is tried only when codes were found and the event came from
                // matrix preRqIMtx.
                if (!string.IsNullOrEmpty(OcrCodes) && itemEvent.ItemUID.Equals("preRqIMtx"))
                    insertFlag = CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.ptPickReceipt, itemEvent.ItemUID, itemEvent.Row, frm, OcrCodes);

                // Falls back to the selection form when no codes were found or the insert returned
                // false.
                if (string.IsNullOrEmpty(OcrCodes) || insertFlag == false)
                {
                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                    // The form that is active right after LoadForm is taken to be the new
                    // selection form.
                    var formUid = ConnectionHolder.Application.Forms.ActiveForm;
                    try
                    {
                        // The form stays frozen while its data sources are filled and is unfrozen
                        // in the finally block even if loading fails.
                        formUid.Freeze(true);
                        formUid.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                        formUid.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = (row).ToString();

                        List<string> OcrCode_ = new List<string>();

                        IPickReceipt data = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ptPickReceipt);
                        (data as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                        formUid.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.PickReceipt.ToString();

                        // Uses the same 1-based to 0-based row shift as the item list path.
                        data.RequiredItems.SetCurrentLine(row - 1);
                        // The five codes are added in a fixed order, OcrCode through OcrCode5, and
                        // passed to LoadDistributionRules in that order.
                        OcrCode_.Add(data.RequiredItems.U_OcrCode);
                        OcrCode_.Add(data.RequiredItems.U_OcrCode2);
                        OcrCode_.Add(data.RequiredItems.U_OcrCode3);
                        OcrCode_.Add(data.RequiredItems.U_OcrCode4);
                        OcrCode_.Add(data.RequiredItems.U_OcrCode5);

                        CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.LoadDistributionRules(formUid, OcrCode_.ToArray());
                    }
                    finally
                    {
                        formUid.Freeze(false);
                        // Cancels the standard list whenever the selection form path is taken.
                        base.SetBubbleEvent(false, "");
                    }
                }
            }
        }
    }
}
