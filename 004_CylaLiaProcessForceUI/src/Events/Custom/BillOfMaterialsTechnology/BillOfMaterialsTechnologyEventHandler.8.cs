/*
 * Handles link-arrow presses on a form's grids and its "Routings" matrix by opening the related
 * master-data or bill-of-materials form. OnMatrixLinkPressedBefore finds the clicked item. For
 * grids, it maps the displayed row to a DataTable row and reads a code from the clicked column. It
 * turns that code into a record key through ItemUtils, QueryManager or GetCodeFor, then opens the
 * target with FormOpener. Each branch that opens a form cancels the bubble event, so the client's
 * own link handling does not also run. A second block after the switch handles the U_WordCode
 * column of three property grids.
 */
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using PostSharp.Aspects;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                Item oItem = oForm.Items.Item(itemEvent.ItemUID);

                if (oItem.Type == BoFormItemTypes.it_GRID)
                {
                    Grid oGrid = (Grid)oItem.Specific;
                    // GetDataTableRowIndex turns the visual grid row into the DataTable row, so
                    // values come from the clicked record even when the grid is sorted or grouped.
                    int row = oGrid.GetDataTableRowIndex(itemEvent.Row);

                    // Name columns share a case with their code column. The key is always read
                    // from the code column, so clicking either one opens the same record.
                    switch (itemEvent.ColUID)
                    {
                        case "U_MachineCode":
                            string machineCode = oGrid.DataTable.GetValue("U_MachineCode", row);
                            FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", machineCode), API.Core.ObjectTypes.Machine);
                            SetBubbleEvent(false);
                            break;
                        case "U_RscCode":
                        case "RresourceName":
                            string rscCode = oGrid.DataTable.GetValue("U_RscCode", row);
                            var formRscCode = FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", rscCode), API.Core.ObjectTypes.Machine);
                            // The opened form's code box is disabled, so the user cannot change
                            // which record that form shows.
                            formRscCode.Items.Item("rscCodBox").Enabled = false;
                            SetBubbleEvent(false);

                            break;
                        case "U_PrpCode":
                        case "PrpName":
                            string PrpCode = oGrid.DataTable.GetValue("U_PrpCode", row);
                            // The grid's ItemUID picks the target form, the key lookup and the
                            // object type. Only one of the three UID checks below can match.
                            string PrpCodeForm = "";
                            API.Core.ObjectTypes PrpCodeFormType = API.Core.ObjectTypes.ItemProperty;
                            string PrpCodeResult = string.Empty;
                            if (itemEvent.ItemUID == "ResPrpGrd")
                            {
                                PrpCodeForm = "DORBEFEN_17";
                                PrpCodeResult = ItemUtils.Technology.GetResourcePropertyCode("", PrpCode);
                                PrpCodeFormType = API.Core.ObjectTypes.ResourceProperty;
                            }
                            if (itemEvent.ItemUID == "OperPrpGrd")
                            {
                                PrpCodeResult = ItemUtils.Technology.GetOperationPropertyCode("", PrpCode);
                                PrpCodeForm = "DORBEFEN_16";
                                PrpCodeFormType = API.Core.ObjectTypes.OperationProperty;
                            }
                            if (itemEvent.ItemUID == "OBPprpGrp")
                            {
                                // Item-property keys are read straight from @DORBEFEN_OIOP: the
                                // Code of the row whose U_PrpCode equals the grid value.
                                PrpCodeResult = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OIOP", "Code", "U_PrpCode", PrpCode);
                                PrpCodeForm = "DORBEFEN_18";
                                PrpCodeFormType = API.Core.ObjectTypes.ItemProperty;
                            }
                            var formPrpCode = FormOpener.OpenMasterDataForm(PrpCodeForm, PrpCodeResult, PrpCodeFormType);
                            // Only the operation-property and resource-property forms get a code
                            // box locked; the item-property form is left unchanged.
                            if (PrpCodeForm == "DORBEFEN_16")
                            {
                                formPrpCode.Items.Item("oprCodBox").Enabled = false;
                            }
                            else if (PrpCodeForm == "DORBEFEN_17")
                            {
                                formPrpCode.Items.Item("rscCodBox").Enabled = false;
                            }
                            SetBubbleEvent(false);
                            break;
                        case "ItemName":
                        case "U_ItemCode":
                            string itemCode = oGrid.DataTable.GetValue("U_ItemCode", row);
                            // The BOM form opens only when GetBomCode finds a code for the item's
                            // default revision. The bubble event is cancelled either way.
                            string revisionCode = ItemUtils.ItemDetails.GetDefaultRevision(string.Empty, itemCode).Code;
                            if (!string.IsNullOrEmpty(GetBomCode(itemCode, revisionCode)))
                                FormOpener.OpenBillOfMaterials(itemCode, revisionCode);
                            SetBubbleEvent(false);
                            break;
                        case "U_OprCode":
                        case "OprName":
                        case "OperationName":
                            string operationCode = oGrid.DataTable.GetValue("U_OprCode", row);
                            var formOperCode = FormOpener.OpenMasterDataForm("DORBEFEN_14", ItemUtils.Technology.GetOperationCode("", operationCode), API.Core.ObjectTypes.Operation);
                            formOperCode.Items.Item("oprCodBox").Enabled = false;
                            SetBubbleEvent(false);
                            break;
                        case "U_TestProtocolNo":
                            try
                            {
                                // The bubble event is cancelled before the lookup. So if the query
                                // throws, the exception is swallowed by the catch below and the
                                // default link action still does not run.
                                this.SetBubbleEvent(false);
                                string U_TestProtocolNo = oGrid.DataTable.GetValue("U_TestProtocolNo", row);
                                string testPrclCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", U_TestProtocolNo);
                                if (!string.IsNullOrEmpty(testPrclCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_51", testPrclCode, API.Core.ObjectTypes.TestProtocol);
                            }
                            catch
                            {
                            }
                            break;
                        case "OcrCodeDS":

                            // Only a result of 0 opens the distribution-rule chooser and cancels
                            // the bubble event. For any other result nothing is changed here.
                            if (DistributionRules.UseMultiDimensions() == 0)
                            {
                                // This passes the visual itemEvent.Row, not a DataTable row index.
                                OpenSelectDistributionRuleForm("CFL_Dim6", itemEvent.Row, itemEvent.FormUID);
                                this.SetBubbleEvent(false, "");
                            }
                            else if (DistributionRules.UseMultiDimensions() == -1)
                            {
                            }
                            break;
                    }
                }
                else if (itemEvent.ItemUID == "Routings")
                {
                    if ((itemEvent.ColUID == "rtCodCol") || (itemEvent.ColUID == "RtgnameCol"))
                    {
                        DBDataSource DS = oForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                        // Matrix rows start at 1 while DBDataSource offsets start at 0, hence Row
                        // - 1; for example, row 1 reads offset 0. The value is trimmed before it
                        // is used as the U_RtgCode filter.
                        string rtgKey = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORTG", "Code", "U_RtgCode", DS.GetValue("U_RtgCode", itemEvent.Row - 1).Trim());
                        if (!string.IsNullOrEmpty(rtgKey))
                            FormOpener.OpenMasterDataForm("DORBEFEN_13", rtgKey, API.Core.ObjectTypes.RoutingDetails).Items.Item("rtgCodBox").Enabled = false;
                        // The bubble event is cancelled even when no routing key was found.
                        SetBubbleEvent(false);

                    }
                }

                // This block runs after the first one, whatever happened there. The switch has no
                // U_WordCode case, so those clicks are handled only here, once for each of the
                // three property grids.
                if (itemEvent.ItemUID == "ResPrpGrd" && itemEvent.ColUID== "U_WordCode")
                {
                    var grid = ((Grid)itemEvent.CurrentForm.Items.Item("ResPrpGrd").Specific);
                    int row = grid.GetDataTableRowIndex(itemEvent.Row);
                    // GetCodeFor looks up the selection-word key in @DORBEFEN_OWRD, matching
                    // U_WordCode against the clicked row's value.
                    string wordCode = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", row));
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, API.Core.ObjectTypes.SelectionWord);
                    this.SetBubbleEvent(false);

                }
                else if (itemEvent.ItemUID == "OperPrpGrd" && itemEvent.ColUID == "U_WordCode")
                {
                    var grid = ((Grid)itemEvent.CurrentForm.Items.Item("OperPrpGrd").Specific);
                    int row = grid.GetDataTableRowIndex(itemEvent.Row);
                    string wordCode = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", row));
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, API.Core.ObjectTypes.SelectionWord);
                    this.SetBubbleEvent(false);

                }
                else if (itemEvent.ItemUID == "OBPprpGrp" && itemEvent.ColUID == "U_WordCode")
                {
                    var grid = ((Grid)itemEvent.CurrentForm.Items.Item("OBPprpGrp").Specific);
                    int row = grid.GetDataTableRowIndex(itemEvent.Row);
                    string wordCode = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", row));
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, API.Core.ObjectTypes.SelectionWord);
                    this.SetBubbleEvent(false);

                }
            }
            catch (Exception)
            {
                // Any exception is rethrown unchanged, keeping its stack trace, so the caller
                // decides how to handle it.
                throw;
            }
        }
    }
}
