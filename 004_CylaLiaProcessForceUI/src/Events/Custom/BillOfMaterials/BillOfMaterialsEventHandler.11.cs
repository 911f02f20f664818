/*
 * Handles UI events for the bill-of-materials form type and opens the distribution-rule selection
 * form for its header or its Items, CoProducts and Scraps matrices. HandleEvent filters events by
 * form type before the base handler dispatches them. OpenSelectDistributionRuleForm first tries to
 * apply distribution codes already entered on the form. It opens the selection form only when none
 * are found or applying them fails. It then seeds that form with the calling form, the row, the
 * object kind and the five current codes, and finally lets SelectDistributionRuleEventHandler fill
 * it.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Document;
using CylaLia.ProcessForce.UI.Forms.Tools;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.ProcessForceReport;
using CylaLia.Core.UI.Menu;
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type return false without reaching the base handler.
            if (itemEvent.FormTypeEx.Equals("DORBEFEN_OBOMCode"))
            {
                return base.HandleEvent(ref itemEvent);
            }

            return false;
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Any exception is swallowed, so a form without an "ItemNameDs" user data source
                // does not break status changes.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ItemNameDs").ValueEx = string.Empty;
            }
            catch
            {
            }
        }
        private string GetBillOfMaterialsCode(string itemCode, string revisionCode)
        {
            // The first argument is passed as an empty string; the result depends only on the item
            // and revision codes.
            return ItemUtils.Technology.GetBomCode(string.Empty, itemCode, revisionCode);
        }

        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            var sapForm = application.Forms.Item(ParentForm);
            var OcrCodesConcat = "";
            // Item "190" is the header; every other item UID is read as a matrix.
            if (itemEvent.ItemUID.Equals("190"))
            {
                OcrCodesConcat = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromHeader(itemEvent);
            }
            else
            {
                OcrCodesConcat = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            }
            var ocrOnFl = false;
            // Entered codes are applied directly to the header or to one of the three matrices. An
            // item UID outside these four leaves ocrOnFl false.
            if (!string.IsNullOrEmpty(OcrCodesConcat)) 
            {
                if (itemEvent.ItemUID.Equals("190"))
                {
                    ocrOnFl = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnHeader(CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials, itemEvent.Row,
                            sapForm, OcrCodesConcat);
                }
                else if(itemEvent.ItemUID.Equals("Items"))
                {
                    ocrOnFl = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials, "Items", itemEvent.Row,
                            sapForm, OcrCodesConcat);
                }
                else if (itemEvent.ItemUID.Equals("CoProducts"))
                {
                    ocrOnFl = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials, "CoProducts", itemEvent.Row,
                            sapForm, OcrCodesConcat);
                }
                else if (itemEvent.ItemUID.Equals("Scraps"))
                {
                    ocrOnFl = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials, "Scraps", itemEvent.Row,
                            sapForm, OcrCodesConcat);
                }
            }
            // The selection form opens when no codes were entered or when applying them returned
            // false.
            if (string.IsNullOrEmpty(OcrCodesConcat) || !ocrOnFl)
            {
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm(null);
                // The new form is taken as the active form right after LoadForm, so loading must
                // leave it active.
                var SDFormRule = ConnectionHolder.Application.Forms.ActiveForm;
                // The finally block unfreezes the selection form and calls SetBubbleEvent(false),
                // even when populating it throws.
                try
                {
                    SDFormRule.Freeze(true);
                    // These values tell the selection form which form and row to write the chosen
                    // rule back to.
                    SDFormRule.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = this.form.UniqueID;
                    SDFormRule.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                    List<string> list = new List<string>();
                    IBillOfMaterial bomUDO = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BillOfMaterials);
                    (bomUDO as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    // Each case stores the object kind and collects U_OcrCode through U_OcrCode5
                    // in that order. An unmatched cflUID leaves BaseObjDS unset and passes an
                    // empty array.
                    switch (cflUID)
                    {
                        case "CFLOcrCodeH":
                            SDFormRule.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = (CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.Header).ToString();
                            {
                                list.Add(bomUDO.U_OcrCode);
                                list.Add(bomUDO.U_OcrCode2);
                                list.Add(bomUDO.U_OcrCode3);
                                list.Add(bomUDO.U_OcrCode4);
                                list.Add(bomUDO.U_OcrCode5);
                            }
                            break;
                        case "CFLOcrCodeI":
                            SDFormRule.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = (CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.InputItem).ToString();
                            bomUDO.Items.SetCurrentLine(row - 1);
                            {
                                    list.Add(bomUDO.Items.U_OcrCode);
                                    list.Add(bomUDO.Items.U_OcrCode2);
                                    list.Add(bomUDO.Items.U_OcrCode3);
                                    list.Add(bomUDO.Items.U_OcrCode4);
                                    list.Add(bomUDO.Items.U_OcrCode5);
                            }
                            break;
                        case "CFLOcrCodeC":
                            SDFormRule.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = (CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.CoProduct).ToString();
                            bomUDO.CoProducts.SetCurrentLine(row - 1);
                            {
                                    list.Add(bomUDO.CoProducts.U_OcrCode);
                                    list.Add(bomUDO.CoProducts.U_OcrCode2);
                                    list.Add(bomUDO.CoProducts.U_OcrCode3);
                                    list.Add(bomUDO.CoProducts.U_OcrCode4);
                                    list.Add(bomUDO.CoProducts.U_OcrCode5);
                            }
                            break;
                        case "CFLOcrCodeS":
                            SDFormRule.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = (CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.Scrap).ToString();
                            bomUDO.Scraps.SetCurrentLine(row - 1);
                            {
                                    list.Add(bomUDO.Scraps.U_OcrCode);
                                    list.Add(bomUDO.Scraps.U_OcrCode2);
                                    list.Add(bomUDO.Scraps.U_OcrCode3);
                                    list.Add(bomUDO.Scraps.U_OcrCode4);
                                    list.Add(bomUDO.Scraps.U_OcrCode5);
                            }
                            break;
                    }
                    // The five collected codes are passed as an array in the same order they were
                    // added.
                    SelectDistributionRuleEventHandler.LoadDistributionRules(SDFormRule, list.ToArray());
                }
                finally
                {
                    SDFormRule.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Scans rows from 1 upward and returns the first selected row, or -1 when none is selected
        /// or the matrix is empty. For example, if rows 2 and 4 are selected, it returns 2.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            Matrix Matrix = (Matrix)form.Items.Item(matrixUid).Specific;
            int selectedRow = -1;
            for (int i = 1; i <= Matrix.RowCount; i++)
            {
                if (Matrix.IsRowSelected(i))
                {
                    selectedRow = i;
                    break;
                }
            }
            return selectedRow;
        }

        private Conditions GetBinLocationChooseFromListConditions(string whsCode)
        {
            // One condition is always added. It gets its alias, operator and value only when a
            // warehouse code is given; otherwise it stays unfilled.
            Conditions conds = new Conditions();
            Condition cond = conds.Add();
            if (!string.IsNullOrEmpty(whsCode))
            {
                cond.Alias = "WhsCode";
                // This builds an exact match on WhsCode. For example, "01" limits the list to rows
                // whose WhsCode equals "01".
                cond.Operation = BoConditionOperation.co_EQUAL;
                cond.CondVal = whsCode;
            }
            return conds;
        }
    }
}
