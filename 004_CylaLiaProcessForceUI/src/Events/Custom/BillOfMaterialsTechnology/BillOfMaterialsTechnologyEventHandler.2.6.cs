/*
 * Handles combo box changes on a bill of materials technology form by moving rows between form
 * DataTables, which feed the grids, and DB data sources, which hold the document lines. Most
 * handlers freeze the form, write the rows currently shown back into their DB data source, clear
 * the tables, and reload only the rows that match the keys now selected in user data sources.
 * Display-only name columns are then filled through lookup helpers. The operation binding handlers
 * build a bill of materials object from the form and list its routing operations as
 * "routing;routing operation" values, which the operation handler later splits.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        private void RoutingsResourcePropertiesTabResourceComboBoxChanged(Form frm)
        {
            try
            {
                frm.Freeze(true);
                var paramsDt = frm.DataSources.DataTables.Item("OperPrpDT");
                var rtgHDbDs = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");

                var rtgUDS = frm.DataSources.UserDataSources.Item("RtgOpPrpDS");
                var oprUDS = frm.DataSources.UserDataSources.Item("OprOpPrpDS");
                var rtgResDS = frm.DataSources.UserDataSources.Item("RtgRsPrpDS");
                var operResDS = frm.DataSources.UserDataSources.Item("OprRsPrpDS");
                var resResDS = frm.DataSources.UserDataSources.Item("RscRsPrpDS");
                var rtgCbx = frm.Items.Item("operRPCbx").Specific as ComboBox;
                var operCbx = frm.Items.Item("resRPCbx").Specific as ComboBox;	
                
                var resPropDT = frm.DataSources.DataTables.Item("ResPropDT");
                var rsrcPrpDbDs = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");

                var rtgCode = "";
                var oprCode = "";
                var rsrcCode = "";
                // Rows still in ResPropDT belong to the previous selection. They are copied back,
                // with the listed code columns passed as exclusions, before the table is cleared.
                // Without this step, edits made in the grid would be lost.
                if (resPropDT.Rows.Count > 0)
                {
                    var colExcl = new List<string>()
                    {
                        "U_PrpCode",
                        "U_RtgCode",
                        "U_OprCode",
                        "U_RtgOprCode",
                        "U_RtOpRscCode"
                    };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resPropDT, rsrcPrpDbDs, colExcl);
                    resPropDT.Rows.Clear();
                }

                rtgCode = rtgResDS.Value.Trim();
                oprCode = operResDS.Value.Trim();
                rsrcCode = resResDS.Value.Trim();

                // The table is reloaded only when all three keys are set. If any key is blank, the
                // grid stays empty after the clear above.
                if (oprCode != "" && rtgCode != "" && rsrcCode != "")
                {
                    var fltrVal = new Dictionary<string, string>();
                    fltrVal.Add("U_RtgCode", rtgCode);
                    fltrVal.Add("U_RtgOprCode", oprCode);
                    fltrVal.Add("U_RtOpRscCode", rsrcCode);
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(resPropDT, rsrcPrpDbDs, fltrVal);
                    // Each row's PrpName is derived from its U_PrpCode through
                    // GetResourcePropertyName.
                    DataTableDbDataSourceTools.FillDynamicValuesForDataTable(resPropDT, "U_PrpCode", "PrpName",
                        GetResourcePropertyName);
                }

                // This runs whether or not the table was reloaded, so it may see an empty table.
                FillWordCodesNamesResources(frm.DataSources.DataTables.Item("ResPropDT"));
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Shows the technical instructions stored on the routing line whose U_RtgCode matches the
        /// selected routing.
        /// </summary>
        private void RoutingsInformationsTabRoutingComboBoxChanged(Form frm)
        {
            try
            {
                frm.Freeze(true);
                var informationsUDS = frm.DataSources.UserDataSources.Item("RtgTInstDS");
                var rtgCode = frm.DataSources.UserDataSources.Item("RtgInPrpDS");
                var rtgHDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                var rtgCodeVal = "";

                rtgCodeVal = rtgCode.Value.Trim();
                // This is a linear search. indexR ends equal to Size when nothing matches. For
                // example, with three lines and no match it reaches 3, and the instructions field
                // keeps its previous text.
                var indexR = 0;
                for (var i = 0; i < rtgHDBDS.Size; i++)
                {
                    if (rtgHDBDS.GetValue("U_RtgCode", i).Trim() == rtgCodeVal)
                        break;
                    else
                        indexR++;
                }

                if (indexR != rtgHDBDS.Size)
                    informationsUDS.Value = rtgHDBDS.GetValue("U_TechInstructions", indexR);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Looks up a resource property name; it is used as the fill callback for the PrpName
        /// column.
        /// </summary>
        public static string GetResourcePropertyName(string propertiesCode) =>
            ItemUtils.Technology.GetResourcePropertyName(string.Empty, propertiesCode);

        private static void FillOperations(ref XDocument doc)
        {
            var operCodes = DataTableDbDataSourceTools.GetDistinctValues(ref doc, "U_OprCode");
            var fillValues = new Dictionary<string, string>();
            var queryMan = new QueryManager();
            queryMan.SimpleTableName = "@DORBEFEN_OOPR";
            queryMan.SetSimpleResultFields(new[] {"U_OprCode", "U_OprName"});
            queryMan.SetSimpleWhereFields(new[] {"U_OprCode"});
            // With no operation codes, no query runs and UpdateDocument receives an empty map.
            if (operCodes.Count > 0)
            {
                using (var rs = queryMan.ExecuteSimpleParameters(string.Empty,
                    QueryManager.GenerateSqlInStatment(operCodes)))
                {
                    for (var i = 0; i < rs.RecordCount; i++)
                    {
                        // Dictionary.Add throws if the query returns the same operation code
                        // twice.
                        fillValues.Add(rs.Fields.Item(0).Value, rs.Fields.Item(1).Value);
                        rs.MoveNext();
                    }
                }
            }

            DataTableDbDataSourceTools.UpdateDocument(ref doc, "U_OprCode", "OperationName", fillValues);
        }

        /// <summary>
        /// Resets the operation binding tab for a newly chosen routing and refills its operation
        /// combo with that routing's operations.
        /// </summary>
        private void OperationBindRoutingComboBoxChanged(Form form)
        {
            try
            {
                form.Freeze(true);
                // The input and output rows of the previous operation are saved before the tables
                // and grids are cleared below.
                SaveOperationBindDataTablesToDbDataSource(form, true);

                var DSources = form.DataSources;
                var dtSources = DSources.DataTables;
                var itmChld = form.Items;
                var Cbxuds = DSources.UserDataSources.Item("OBRtgUDS");

                // The item combo keeps only its "0" entry, which is then selected, so no item
                // stays chosen from the old routing.
                UITools.ClearComboBox(itmChld.Item("OBItmCbx").Specific as ComboBox, "0", "");
                dtSources.Item("OBPprpDT").Rows.Clear();

                ComboBox opCBx = itmChld.Item("oprOBCbx").Specific;

                UITools.ClearComboBox(opCBx);

                (itmChld.Item("OBItmCbx").Specific as ComboBox).Select("0", BoSearchKey.psk_ByValue);
                var grdin = itmChld.Item("OBInptGrd").Specific as Grid;
                var grdout = itmChld.Item("OBOutGrd").Specific as Grid;
                grdin.Rows.SelectedRows.Clear();
                grdout.Rows.SelectedRows.Clear();

                var innerDt = dtSources.Item("OBSelIN");
                var outerDt = dtSources.Item("OBSelOut");

                var insertKeys = new List<string>();
                insertKeys.Add("U_RtgCode");
                insertKeys.Add("U_RtgOprCode");
                insertKeys.Add("U_Direction");
                DSources.DBDataSources.Item("@DORBEFEN_BOM14");

                outerDt.Rows.Clear();
                innerDt.Rows.Clear();

                // "0" means no routing is selected. In that case the operation combo stays empty.
                if (Cbxuds.Value != "0")
                {
                    var actualDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterialsObject) as
                        IBillOfMaterial;
                    (actualDocument as UIUDOBean).LoadFromForm(form);
                    (actualDocument as IUIBillOfMaterial).LoadInOutItems(form, Cbxuds.Value.Trim());

                    // Only operations with an operation code are listed. For routing "R1" and
                    // routing operation 5, the value is "R1;5" and the label is the operation name
                    // followed by its sequence in parentheses.
                    // OperationBindOperationComboBoxChanged splits this value on ';'.
                    var selectItems = actualDocument
                        .RoutingOperations.Where(p => p.U_RtgCode == Cbxuds.Value.Trim() &&
                                                      !string.IsNullOrEmpty(p.U_OprCode))
                        .Select(p => new {Rtgopr = $"{p.U_RtgCode};{p.U_RtgOprCode.ToString()}"
                            , Name = $"{GetOperationName(p.U_OprCode)}({p.U_OprSequence})",
                            OprCode = p.U_OprCode,
                            RoDocEntStr = p.U_RtgOprCode.ToString()});

                    var combVals = opCBx.ValidValues;
                    foreach (var item in selectItems) combVals.Add(item.Rtgopr, item.Name);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Repopulates the operation combo on the properties side of the operation binding tab for
        /// the routing chosen in OBPRtgUDS.
        /// </summary>
        private void OperationBindPropertiesComboBoxChanged(Form form)
        {
            try
            {
                form.Freeze(true);
                SaveOperationBindDataTablesToDbDataSource(form, true);
                var DSources = form.DataSources;
                var dtSources = DSources.DataTables;
                var itmChld = form.Items;
                var Cbxuds = DSources.UserDataSources.Item("OBPRtgUDS");
                var opCBx = itmChld.Item("OBPoprCbx").Specific as ComboBox;

                // "0" is selected first, and then every other value is removed, so the combo ends
                // showing only that entry.
                opCBx.Select("0", BoSearchKey.psk_ByValue);

                UITools.ClearComboBox(opCBx, "0", ""); 

                if (Cbxuds.Value != "0")
                {
                    var actualDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterialsObject) as
                        IBillOfMaterial;
                    (actualDocument as UIUDOBean).LoadFromForm(form);
                    (actualDocument as IUIBillOfMaterial).LoadInOutItems(form, Cbxuds.Value.Trim());

                    var selectItems = actualDocument
                        .RoutingOperations.Where(p => p.U_RtgCode == Cbxuds.Value.Trim() &&
                                                      !string.IsNullOrEmpty(p.U_OprCode))
                        .Select(p => new {Rtgopr = $"{p.U_RtgCode};{p.U_RtgOprCode.ToString()}"
                            , Name = $"{GetOperationName(p.U_OprCode)}({p.U_OprSequence})",
                            OprCode = p.U_OprCode,
                            RoDocEntStr = p.U_RtgOprCode.ToString()});

                    var combVals = opCBx.ValidValues;
                    foreach (var item in selectItems) combVals.Add(item.Rtgopr, item.Name);
                    // Returning inside try still runs the finally block, so the form is unfrozen.
                    return;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Resolves an operation code to its display name for the combo labels.
        /// </summary>
        private static string GetOperationName(string oprCode) => ItemUtils.Technology.GetOperationName(string.Empty, oprCode);

        private void OperationBindOperationComboBoxChanged(Form frm)
        {
            frm.Freeze(true);
            try
            {
                SaveOperationBindDataTablesToDbDataSource(frm, true);
                var DSources = frm.DataSources;
                var oprSel = DSources.UserDataSources.Item("RtgOprDS");
                var dtSources = DSources.DataTables;
                var inptDT = dtSources.Item("OBSelIN");
                var outDT = dtSources.Item("OBSelOut");

                var filterVal = new Dictionary<string, string>();

                // With no operation selected, the method returns. The finally block still
                // unfreezes the form, and the grids keep their current rows.
                if (string.IsNullOrEmpty(oprSel.Value))
                {
                    return;
                }
                else
                {
                    // This relies on the "routing;routing operation" format built by the routing
                    // combo handler. For example, "R1;5" gives routing "R1" and operation key "5".
                    // A value without ';' would make keys[1] throw.
                    var keys = oprSel.Value.Split(';');
                    var rtgCode = keys[0];
                    var rtOpCode = keys[1].Trim();
                    filterVal.Add("U_RtgCode", rtgCode);
                    filterVal.Add("U_RtgOprCode", rtOpCode.ToString());
                    filterVal.Add("U_Direction", "I");

                    var dBSource = DSources.DBDataSources.Item("@DORBEFEN_BOM14");

                    inptDT.Rows.Clear();
                    outDT.Rows.Clear();

                    // Direction "I" selects the input lines; the same filter is then reused with
                    // "O" for the output lines.
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(inptDT, dBSource, filterVal);

                    FillSequenceValues(frm, inptDT);

                    filterVal["U_Direction"] = "O";
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(outDT, dBSource, filterVal);
                    FillSequenceValues(frm, outDT);
                    // Convert.ToInt32 throws if the routing operation key is not numeric.
                    EnableDisableOperationBingShedulingCalculations(frm, rtgCode, Convert.ToInt32(rtOpCode));
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }
    }
}
