/*
 * Before the platform handles a link-arrow press or a matrix load on the bill of materials
 * technology form, these handlers step in. For a grid link, the code is read from the clicked
 * row's data-table entry and resolved to a master record code, the matching master data form is
 * opened, and the default navigation is cancelled with SetBubbleEvent(false). The Routings matrix
 * reads its code from a DB data source instead. Word-code links in the three property grids are
 * checked after the main switch. The load handler counts down a "Load" user data source to swallow
 * that many load events.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Misc;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Services.Misc;
using CylaLia.ProcessForce.API.Techonology;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.BomPlanning;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbouiCOM;
using System;
using System.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.Models;
    using Helpers;

    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            Form oForm = itemEvent.CurrentForm;
            Item item = oForm.Items.Item(itemEvent.ItemUID);

            if (item.Type == BoFormItemTypes.it_GRID)
            {
                Grid oGrid1 = (item.Specific as Grid);
                // The row number the grid reports can differ from the data-table row, so every
                // value below is read at this mapped index, not at itemEvent.Row.
                int RowIndex = oGrid1.GetDataTableRowIndex(itemEvent.Row);
                switch (itemEvent.ColUID)
                {
                    #region MachineCode

                    case "U_MachineCode":
                        string MachineCode = Convert.ToString(oGrid1.DataTable.GetValue("U_MachineCode", RowIndex));

                        // The machine code is looked up as a resource code, so machines open in
                        // the resource form DORBEFEN_12.
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode(string.Empty, MachineCode), ObjectTypes.Resources);
                        // Cancelling the bubble keeps the platform's own link handling from
                        // running after the resource form has been opened here.
                        this.SetBubbleEvent(false);
                        break;
                    #endregion

                    #region ResourceCode

                    case "U_RscCode":
                    case "RresourceName":
                        string ResourceCode = Convert.ToString(oGrid1.DataTable.GetValue("U_RscCode", RowIndex));
                        Form ofrm = CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode(string.Empty, ResourceCode), ObjectTypes.Resources);
                        // The opened resource form has its code box disabled, which leaves the
                        // shown record fixed.
                        ofrm.Items.Item("rscCodBox").Enabled = false;
                        this.SetBubbleEvent(false);
                        break;
                    #endregion 

                    #region Handling  for resource properties?

                    case "U_PrpCode":
                    case "PrpName":
                        string prpCode = Convert.ToString(oGrid1.DataTable.GetValue("U_PrpCode", RowIndex));
                        // These defaults stay in place when the event comes from any grid other
                        // than the three checked below. In that case formID and pCode remain
                        // empty.
                        string formID = "";
                        CylaLia.ProcessForce.API.Core.ObjectTypes objType = CylaLia.ProcessForce.API.Core.ObjectTypes.InputOverput;
                        string pCode = string.Empty;
                        // Each property grid maps to its own form ID, its own code lookup and its
                        // own object type.
                        if (itemEvent.ItemUID == "ResPrpGrd")
                        {
                            formID = "DORBEFEN_17";
                            pCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourcePropertyCode(string.Empty, prpCode);
                            objType = CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceProperties;
                        }
                        if (itemEvent.ItemUID == "OperPrpGrd")
                        {
                            pCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationPropertyCode(string.Empty, prpCode);
                            formID = "DORBEFEN_16";
                            objType = CylaLia.ProcessForce.API.Core.ObjectTypes.OperationProperties;
                        }
                        // This grid resolves the master record through a direct query on
                        // @DORBEFEN_OIOP, not through an ItemUtils helper.
                        if (itemEvent.ItemUID == "OBPprpGrp")
                        {
                            pCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OIOP", "Code", "U_PrpCode", prpCode);
                            formID = "DORBEFEN_18";
                            objType = CylaLia.ProcessForce.API.Core.ObjectTypes.InputOverput;
                        }
                        Form oNewForm = CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(formID, pCode, objType);

                        // Only the operation and resource property forms have their code box
                        // locked. The input/output form at DORBEFEN_18 is left editable.
                        if (formID == "DORBEFEN_16")
                            oNewForm.Items.Item("oprCodBox").Enabled = false;
                        else if (formID == "DORBEFEN_17")
                            oNewForm.Items.Item("rscCodBox").Enabled = false;

                        this.SetBubbleEvent(false);
                        break;
                    #endregion

                    #region Handling Item properties

                    case "ItemName":
                        // The item name column has no lookup of its own. It presses the link of
                        // the U_ItemCode column for the same visual row (itemEvent.Row, not
                        // RowIndex).
                        EditTextColumn oEditTextColumn = (EditTextColumn)(oGrid1.Columns.Item("U_ItemCode"));
                        oEditTextColumn.PressLink(itemEvent.Row);
                        this.SetBubbleEvent(false);
                        break;

                    #endregion

                    #region Handling Operation Properties

                    case "U_OprCode":
                    case "OprName":
                    case "OperationName":
                        // All three operation columns take the code from U_OprCode, whichever of
                        // them was clicked.
                        string code = Convert.ToString(oGrid1.DataTable.GetValue("U_OprCode", RowIndex));
                        Form o = CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationCode(string.Empty, code), ObjectTypes.Operations);
                        o.Items.Item("oprCodBox").Enabled = false;
                        this.SetBubbleEvent(false);
                        break;

                    #endregion


                    #region Unit Testing
                    case "U_TestProtocolNo":
                        try
                        {
                            // The bubble is cancelled before the lookup. The default link
                            // therefore stays suppressed even when the query throws, because the
                            // empty catch swallows the error.
                            this.SetBubbleEvent(false);
                            var testPrclCode = Convert.ToString(oGrid1.DataTable.GetValue("U_TestProtocolNo", RowIndex));
                            var protocolCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", testPrclCode);

                            // When no protocol row matches the test protocol number, no form opens
                            // and the press does nothing.
                            if (!string.IsNullOrEmpty(protocolCode))
                            {
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_51", protocolCode, ObjectTypes.TestProtocolCounter);
                            }
                        }
                        catch
                        {
                        }
                        break;
                    #endregion

                    case "OcrCodeDS":
                        {
                            Form ownerForm = itemEvent.CurrentForm;
                            // The distribution rule picker is opened only when UseMultiDimensions
                            // returns 0, using the CFL_Dim6 list for this row. For any other value
                            // the bubble is not cancelled, and the default link behaviour runs.
                            if (DistributionRules.UseMultiDimensions() == 0)
                            {
                                OpenSelectDistributionRuleForm("CFL_Dim6", itemEvent.Row, itemEvent.FormUID);
                                this.SetBubbleEvent(false, "");
                            }

                            break;

                        }
                }
            }
            else if (itemEvent.ItemUID == "Routings")
            {
                if (itemEvent.ColUID == "rtCodCol" || itemEvent.ColUID == "RtgnameCol")
                {
                    // Routings is handled as a matrix bound to @DORBEFEN_BOM11 rather than as a
                    // grid, so the code comes from the DB data source.
                    DBDataSource dbs = oForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                    // Matrix rows are 1-based while data-source offsets are 0-based. Row 1
                    // therefore reads offset 0. The value is trimmed before it is matched against
                    // U_RtgCode in @DORBEFEN_ORTG.
                    string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_ORTG", "Code", "U_RtgCode", Convert.ToString(dbs.GetValue("U_RtgCode", itemEvent.Row - 1)).Trim());
                    if (!string.IsNullOrEmpty(code))
                    {
                        Form f = CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_13", code, ObjectTypes.BillOfRoutings);
                        f.Items.Item("rtgCodBox").Enabled = false;
                    }
                    // The bubble is cancelled even when no routing code is found, so clicking an
                    // unmatched row opens nothing.
                    this.SetBubbleEvent(false);
                }
            }
            // Word-code columns fall through the switch above without a matching case and are
            // handled here. The same grid may already have been read through the switch for its
            // other columns.
            if (itemEvent.ItemUID == "ResPrpGrd" && itemEvent.ColUID == "U_WordCode")
            {
                Grid oGrid = (Grid)itemEvent.CurrentForm.Items.Item("ResPrpGrd").Specific;
                int rowIndex = oGrid.GetDataTableRowIndex(itemEvent.Row);

                // GetCodeFor receives the words table, the column and the raw cell value, and the
                // word form is opened with the code it returns.
                string code = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", oGrid.DataTable.GetValue("U_WordCode", rowIndex));

                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.Words);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID == "OperPrpGrd" && itemEvent.ColUID == "U_WordCode")
            {
                // This is the same word lookup as for the resource property grid, applied to the
                // operation property grid.
                Grid oGrid = (Grid)itemEvent.CurrentForm.Items.Item("OperPrpGrd").Specific;
                int rowIndex = oGrid.GetDataTableRowIndex(itemEvent.Row);

                string code = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", oGrid.DataTable.GetValue("U_WordCode", rowIndex));

                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.Words);
                this.SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID == "OBPprpGrp" && itemEvent.ColUID == "U_WordCode")
            {
                // This is the same word lookup again, applied to the input/output property grid.
                Grid oGrid = (Grid)itemEvent.CurrentForm.Items.Item("OBPprpGrp").Specific;
                int rowIndex = oGrid.GetDataTableRowIndex(itemEvent.Row);

                string code = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", oGrid.DataTable.GetValue("U_WordCode", rowIndex));

                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.Words);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                int load = 0;
                // "Load" acts as a countdown of loads to suppress. With a value of 2, the first
                // load is cancelled and the value becomes 1. The second load is cancelled and the
                // value becomes 0, and the third load proceeds. A value that does not parse, or is
                // 0 or less, lets the load through unchanged.
                if (int.TryParse(oForm.DataSources.UserDataSources.Item("Load").Value, out load))
                {
                    if (load > 0)
                    {
                        this.SetBubbleEvent(false);
                        // The decrement is written back to the form's user data source, so the
                        // count carries over between load events on the same form.
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
            }
            catch
            { }
        }
    }

}
