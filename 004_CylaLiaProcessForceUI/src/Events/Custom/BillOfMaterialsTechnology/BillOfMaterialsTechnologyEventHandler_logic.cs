/*
 * Handles selection changes in the routing, operation and resource combo boxes of the bill of
 * materials technology form. It also keeps the property grids and instruction text that depend on
 * those selections in step. Each handler freezes the form, writes any rows still shown in a
 * property grid back into the form's DB data source, and clears the dependent combo boxes and
 * selections. It then rebuilds the dependent lists from a bill of materials document loaded from
 * the form. The selections form a chain: a routing change fills the operation list, an operation
 * change fills the resource list, and a resource change reloads the resource property grid
 * filtered by all three codes. All shared state lives in the form's data sources and user data
 * sources, looked up by string keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using SB = System.Text.StringBuilder;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core.DI.Database;
using System.Xml.Linq;
using CylaLia.ProcessForce.API.Systems;
using CylaLia.Core;
using CylaLia.Core.Logging;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler:
        CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public static string GetWordNames(string code)
        {
            // Passes an empty first argument and returns whatever name the technology helper
            // resolves for the code.
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName(string.Empty, code);
        }
        /// <summary>
        ///  Help method used to automaticaly update data and add missing and delete removed rows in resource data grid
        /// </summary>
        /// <param name="frm">Current form and containing routing data grids</param>
        void RoutingsResourcePropertiesTabRoutingComboBoxChanged(SAPbouiCOM.Form frm)
        {
            // The try/finally makes sure Freeze(false) runs even if a lookup or Add throws, so the
            // form is never left frozen.
            try
            {
                // Freezing stops the form from repainting after every change while the tables and
                // combo boxes are rebuilt.
                frm.Freeze(true);                
                // These are the resource property grid "ResPropDT" and its DB data source; the
                // same pair is saved and reloaded by the operation and resource handlers.
                DataTable dtOperPrp = frm.DataSources.DataTables.Item("ResPropDT");
                DBDataSource dbdsOperPrp = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");
                
                ComboBox cbbOperation = (ComboBox)frm.Items.Item("operRPCbx").Specific;
                ComboBox cbbResource = (ComboBox)frm.Items.Item("resRPCbx").Specific;
                UserDataSource oprRsUDS = frm.DataSources.UserDataSources.Item("OprRsPrpDS");
                UserDataSource rscRsUDS = frm.DataSources.UserDataSources.Item("RscRsPrpDS");
                UserDataSource rtgRsUDS = frm.DataSources.UserDataSources.Item("RtgRsPrpDS");
                string rtgCode = "";

                // Grid rows belong to the previous selection, so they are copied back into the DB
                // data source before being cleared; an empty grid skips the copy and leaves the DB
                // data source untouched.
                if (dtOperPrp.Rows.Count > 0)
                {
                    // These column names are passed to the copy helper together with the table and
                    // DB data source.
                    List<string> lbbRemoveRowNames = new List<string> { "U_PrpCode",
                                                                        "U_RtgCode",
                                                                        "U_OprCode",
                                                                        "U_RtgOprCode", 
                                                                        "U_RtOpRscCode" };

                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOperPrp, dbdsOperPrp, lbbRemoveRowNames);
                    // Clearing after the copy stops rows of the previous routing from staying
                    // visible under the new one.
                    dtOperPrp.Rows.Clear();
                }
                UITools.ClearComboBox(cbbOperation);
                UITools.ClearComboBox(cbbResource);
                // Resetting the operation and resource selections to "0" keeps the operation and
                // resource handlers from reading codes that belonged to the old routing.
                oprRsUDS.Value="0";
                rscRsUDS.Value="0";
                // The routing selection is trimmed because it is compared with U_RtgCode values
                // from the document.
                rtgCode = rtgRsUDS.Value.Trim();
                

                // A fresh document is filled from the form, so the list reflects the routing
                // operations currently on screen.
                var bom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                bom.LoadFromForm(frm);
                var lbbOpNames = GetOperationNames(bom);

                // Each routing operation of the selected routing whose line code is not 0 becomes
                // one entry. The key is the line code and the text is "name (sequence)"; for
                // example, operation name "Cutting" with sequence 20 shows as "Cutting (20)".
                for (int i = 0; i < bom.RoutingOperations.Count; i++)
                {
                    bom.RoutingOperations.SetCurrentLine(i);
                    if (bom.RoutingOperations.U_RtgCode == rtgCode &&
                        bom.RoutingOperations.U_RtgOprCode != 0)
                    {
                        cbbOperation.ValidValues.Add(bom.RoutingOperations.U_RtgOprCode.ToString(), string.Format("{0} ({1})", lbbOpNames[bom.RoutingOperations.U_OprCode], bom.RoutingOperations.U_OprSequence));
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        /// <summary>
        ///  Help method used to automaticaly update data and add missing and delete removed rows in resource data grid
        /// </summary>
        /// <param name="frm">Current form and containing routing data grids</param>
        void RoutingsResourcePropertiesTabOperationComboBoxChanged(SAPbouiCOM.Form frm)
        {
            // Same freeze and unfreeze guard as the routing handler, so an exception cannot leave
            // the form frozen.
            try
            {
                frm.Freeze(true);
                DataTable dtOperPrp = frm.DataSources.DataTables.Item("OperPrpDT");
                DBDataSource dbdsOperPrp = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");
                UserDataSource rtgOpUDS = frm.DataSources.UserDataSources.Item("RtgOpPrpDS");
                UserDataSource oprOpUDS = frm.DataSources.UserDataSources.Item("OprOpPrpDS");
                UserDataSource rtgRsUDS = frm.DataSources.UserDataSources.Item("RtgRsPrpDS");
                UserDataSource oprRsUDS = frm.DataSources.UserDataSources.Item("OprRsPrpDS");
                UserDataSource rscRsUDS = frm.DataSources.UserDataSources.Item("RscRsPrpDS");

                ComboBox cbxOperation = frm.Items.Item("operRPCbx").Specific as ComboBox;
                ComboBox cbxOperationResource = (ComboBox)frm.Items.Item("resRPCbx").Specific;
                DataTable dtResPrp = frm.DataSources.DataTables.Item("ResPropDT");
                DBDataSource dbdsResPrp = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");
                
                string rtgCode = "";
                string rtgOprCode;
                // Saves the resource property grid for the previous operation before the resource
                // list is rebuilt, as the routing handler does.
                if (dtResPrp.Rows.Count > 0)
                {
                    List<string> lbbRemoveRowNames = new List<string> { "U_PrpCode",
                                                                        "U_RtgCode",
                                                                        "U_OprCode",
                                                                        "U_RtgOprCode", 
                                                                        "U_RtOpRscCode" };

                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtResPrp, dbdsResPrp, lbbRemoveRowNames);
                    dtResPrp.Rows.Clear();
                }
                // Only the resource level is reset here; the routing and operation selections stay
                // as chosen.
                UITools.ClearComboBox(cbxOperationResource);
                rscRsUDS.Value="0";
                rtgCode = rtgRsUDS.Value.Trim();
                // The operation selection holds the routing-operation line code set as the key by
                // the routing handler.
                rtgOprCode = oprRsUDS.Value.Trim();

                var bom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                bom.LoadFromForm(frm);
                var lbbRscNames = GetResourceNames(bom);

                // Resources with an empty code are skipped. The others are kept only when both the
                // routing code and the line code match the current selections.
                for (int i = 0; i < bom.RoutingOperationResources.Count; i++)
                {
                    bom.RoutingOperationResources.SetCurrentLine(i);
                    if (!(string.IsNullOrEmpty(bom.RoutingOperationResources.U_RscCode)))
                    {
                        if (bom.RoutingOperationResources.U_RtgCode == rtgCode)
                        {
                            // The line code is compared as text, so line code 3 matches the
                            // selection value "3".
                            if (bom.RoutingOperationResources.U_RtgOprCode.ToString() == rtgOprCode)
                            {
                                // The key is the routing-operation-resource line code; the text is
                                // "code - name", for example "R01 - Press".
                                cbxOperationResource.ValidValues.Add(bom.RoutingOperationResources.U_RtgOprRscCode.ToString(), bom.RoutingOperationResources.U_RscCode+ " - " +lbbRscNames[bom.RoutingOperationResources.U_RscCode]);
                            }
                        }
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }

        }
        /// <summary>
        ///  Help method used to automaticaly update data and add missing and delete removed rows in resource data grid
        /// </summary>
        /// <param name="frm">Current form and containing routing data grids</param>
        void RoutingsResourcePropertiesTabResourceComboBoxChanged(SAPbouiCOM.Form frm)
        {
            try
            {
                frm.Freeze(true);
                DataTable dtOperPrp = frm.DataSources.DataTables.Item("OperPrpDT");
                DBDataSource dbdsOperPrp = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");
                UserDataSource rtgOpUDS = frm.DataSources.UserDataSources.Item("RtgOpPrpDS");
                UserDataSource oprOpUDS = frm.DataSources.UserDataSources.Item("OprOpPrpDS");
                UserDataSource rtgRsUDS = frm.DataSources.UserDataSources.Item("RtgRsPrpDS");
                UserDataSource oprRsUDS = frm.DataSources.UserDataSources.Item("OprRsPrpDS");
                UserDataSource rscRsUDS = frm.DataSources.UserDataSources.Item("RscRsPrpDS");

                ComboBox cbxOperation = frm.Items.Item("operRPCbx").Specific as ComboBox;
                ComboBox cbxResource = frm.Items.Item("resRPCbx").Specific as ComboBox;

                DataTable dtResPrp = frm.DataSources.DataTables.Item("ResPropDT");
                DBDataSource dbdsResPrp = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");

                string rtgCode = "";
                string rtgOprCode ="";
                string rtgSubCode ="";
                // Saves the grid of the previously selected resource before it is refilled for the
                // new one.
                if (dtResPrp.Rows.Count > 0)
                {
                    List<string> lbbRemoveRowNames = new List<string> { "U_PrpCode",
                                                                        "U_RtgCode",
                                                                        "U_OprCode",
                                                                        "U_RtgOprCode", 
                                                                        "U_RtOpRscCode" };

                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtResPrp, dbdsResPrp, lbbRemoveRowNames);
                    dtResPrp.Rows.Clear();
                }
                rtgCode = rtgRsUDS.Value.Trim();
                rtgOprCode = oprRsUDS.Value.Trim();
                rtgSubCode = rscRsUDS.Value.Trim();

                // The grid is reloaded only when all three selections are non-empty; a "0" set by
                // the other handlers counts as non-empty and is used in the filter as is. If the
                // check fails, the grid stays empty after the save step above.
                if (rtgOprCode != "" && rtgCode != "" && rtgSubCode != "")
                {
                    // Filter keys are DB data source column names; only rows matching all three
                    // values are copied into the grid.
                    Dictionary<string, string> filter = new Dictionary<string, string>();
                    filter.Add("U_RtgCode", rtgCode);
                    filter.Add("U_RtgOprCode", rtgOprCode);
                    filter.Add("U_RtOpRscCode", rtgSubCode);

                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtResPrp, dbdsResPrp, filter);
                    // Fills the PrpName column by passing each row's U_PrpCode to
                    // GetResourcePropertyName.
                    DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dtResPrp, "U_PrpCode", "PrpName", GetResourcePropertyName);
                }
                // Runs whether or not the grid was reloaded.
                FillWordCodesNamesResources(frm.DataSources.DataTables.Item("ResPropDT"));
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        /// <summary>
        ///  Help method used to refill long text for instruction when routing changed
        /// </summary>
        /// <param name="frm">Current form and containing routing data grids</param>
        void RoutingsInformationsTabRoutingComboBoxChanged(SAPbouiCOM.Form frm)
        {
            // Same guard so the form is unfrozen even if reading the data sources fails.
            try
            {
                frm.Freeze(true);
                UserDataSource rtgInstUDS = frm.DataSources.UserDataSources.Item("RtgTInstDS");
                UserDataSource rgtInPrpDS = frm.DataSources.UserDataSources.Item("RtgInPrpDS");
                DBDataSource routingInstructionsDs = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
                
                string rtgCode = "";
                
                // The routing chosen on the information tab is trimmed so it can be compared with
                // trimmed DB values.
                rtgCode = rgtInPrpDS.Value.Trim();
                // row counts the rows scanned before a match; it ends equal to Size when no row
                // matches.
                int row = 0;

                // Linear search for the first instruction row of the selected routing. For
                // example, with rows "A", "B", "C" and "B" selected, the loop stops with row = 1.
                for (int i = 0; i < routingInstructionsDs.Size; i++)
                {
                    if (routingInstructionsDs.GetValue("U_RtgCode", i).Trim() == rtgCode)
                    {
                        break;
                    }
                    else
                    {
                        row++;
                    }
                }
                // When no routing matches, row equals Size and the instruction text keeps its
                // previous value.
                if (row != routingInstructionsDs.Size)
                {
                    rtgInstUDS.Value = routingInstructionsDs.GetValue("U_TechInstructions", row);
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        /// <summary>
        ///  Help method to return original resource property name
        /// </summary>
        /// <param name="propertiesCode">Properties code to check for name</param>
        /// <returns>One property value for given property code</returns>
        public static string GetResourcePropertyName(string propertiesCode)
        {
            // Used as the lookup callback that fills the PrpName column in the resource handler.
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourcePropertyName(string.Empty, propertiesCode);
        }
        /// <summary>
        ///  Help method to fill operation names
        /// </summary>
        /// <param name="doc">Document with data as input</param>
        static void FillOperations(ref XDocument doc)
        {
            // Collects each operation code once from the XML document, so the query gets no
            // repeated values.
            var lbbOperations = DataTableDbDataSourceTools.GetDistinctValues(ref doc, "U_OprCode");

            Dictionary<string, string> dvReturn = new Dictionary<string, string>();

            QueryManager qMgr = new QueryManager();

            // Builds a query on the operations table that returns code and name, filtered on the
            // code.
            qMgr.SimpleTableName = "@DORBEFEN_OOPR";
            qMgr.SetSimpleResultFields(new string[] { "U_OprCode", "U_OprName" });
            qMgr.SetSimpleWhereFields(new string[] { "U_OprCode" });

            // The query is skipped when the document has no operation codes, leaving the name
            // dictionary empty.
            if (lbbOperations.Count > 0)
            {
                // The codes go in as one generated IN statement; the using block disposes the
                // recordset after reading.
                using (CTRecordset recordSet = qMgr.ExecuteSimpleParameters(string.Empty,
                                        new object[] { QueryManager.GenerateSqlInStatment<string>(lbbOperations) }))
                {
                    for (int i = 0; i < recordSet.RecordCount; i++)
                    {
                        // Field 0 is the code and field 1 the name. Dictionary.Add throws if the
                        // same code comes back twice.
                        dvReturn.Add(recordSet.Fields.Item(0).Value, recordSet.Fields.Item(1).Value);
                        recordSet.MoveNext();
                    }
                }
            }

            // Writes each resolved name into the OperationName value for its U_OprCode in the
            // document.
            DataTableDbDataSourceTools.UpdateDocument(ref doc, "U_OprCode", "OperationName", dvReturn);
        }
        /// <summary>
        /// Helper method called every time routing combobox swithes to new value
        /// </summary>
        /// <param name="form">Current form</param>
        void OperationBindRoutingComboBoxChanged(SAPbouiCOM.Form form)
        {
            // Same freeze guard as the other handlers.
            try
            {
                form.Freeze(true);
                // The current operation-bind tables are saved before anything is cleared, so edits
                // for the previous routing are kept.
                SaveOperationBindDataTablesToDbDataSource(form, true);
                DataSource dts = form.DataSources;
                DataTables tables = dts.DataTables;
                SAPbouiCOM.Items items = form.Items;
                UserDataSource Cbxuds = dts.UserDataSources.Item("OBRtgUDS");
                // The item combo, the property table and the operation combo all depend on the
                // routing, so all are reset.
                UITools.ClearComboBox((ComboBox)items.Item("OBItmCbx").Specific);
                tables.Item("OBPprpDT").Rows.Clear();
                ComboBox opObCbx = (ComboBox)items.Item("oprOBCbx").Specific;
                UITools.ClearComboBox(opObCbx);
                ((ComboBox)items.Item("OBItmCbx").Specific).Select("0", BoSearchKey.psk_ByValue);
                // A value of "0" means no routing is selected, so the operation list stays empty.
                if (Cbxuds.Value != "0")
                {
                    var bom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    bom.LoadFromForm(form);
                    var lbbOpNames = GetOperationNames(bom);

                    var routingOperations = from p in bom.RoutingOperations
                                            where p.U_RtgCode == Cbxuds.Value.Trim() &&
                                            !string.IsNullOrEmpty(p.U_OprCode)
                                            select new {   Code = p.U_RtgCode + ";" + p.U_RtgOprCode.ToString(),
                                                            Name = string.Format("{0} ({1})", lbbOpNames[p.U_OprCode], p.U_OprSequence),
                                                            OperationCode=p.U_OprCode,
                                                            UtgOperation=p.U_RtgOprCode.ToString()
                                                        };
                    // The entries are added to the operation combo that was cleared above.
                    var dictValidValues = opObCbx.ValidValues;
                    foreach(var op in routingOperations)
                    {
                        dictValidValues.Add(op.Code, op.Name);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
