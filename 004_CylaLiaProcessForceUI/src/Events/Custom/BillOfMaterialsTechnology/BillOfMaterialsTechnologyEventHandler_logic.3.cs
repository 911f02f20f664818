/*
 * Moves rows of a bill of materials technology form between its grid data tables and their
 * database data sources, then resets the grids. Each of the first three methods follows the same
 * pattern. It can copy a data table into its matching DB data source using a list of U_ field
 * names. It then empties the table and, in two of them, resets the filter combos to value "0".
 * RefreshSelectedRouting saves and clears the operation and operation-resource grids. It then
 * finds the selected routing row and reloads the operation grid with only that routing's
 * operations. The form passed in must contain every data table, data source and item named here.
 */
using CylaLia.Core;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.DataAccess;
using CylaLia.ProcessForce.Extensions;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public static void SaveOperationBindDataTablesToDbDataSource(Form frm, bool clearDataTables)
        {
            var OBPprpDT = frm.DataSources.DataTables.Item("OBPprpDT");
            var OBPprpDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM15");

            List<String> FieldsList = new List<string>(new[] {
                "U_PrpCode",
                "U_RtgCode",
                "U_OprCode",
                "U_RtgOprCode",
                "U_IOOprCode"
            });

            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OBPprpDT, OBPprpDBDS, FieldsList, "");

            // When false the rows stay in the table, so a later call copies them again.
            if (clearDataTables)
                OBPprpDT.Rows.Clear();
        }

        public static void ClearSelectionOnResourceProperties(SAPbouiCOM.Form frm, bool SavedataToDbDataSource)
        {
            var resPropDt = frm.DataSources.DataTables.Item("ResPropDT");
            if (SavedataToDbDataSource)
            {
                var resPropDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");

                var fieldsAsList = new List<String> {"U_PrpCode",
                    "U_RtgCode",
                    "U_OprCode",
                    "U_RtgOprCode",
                    "U_RtOpRscCode"};

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resPropDt, resPropDBDS, fieldsAsList, "");
            }
            resPropDt.Rows.Clear();
            var rtgRoutingCombo = (frm.Items.Item("rtgRPCbx").Specific) as ComboBox;
            var rtgOprCombo = (frm.Items.Item("operRPCbx").Specific) as ComboBox;
            var rtgResCombo = (frm.Items.Item("resRPCbx").Specific) as ComboBox;

            // Each combo is cleared with value "0" and then selected by that value, so routing,
            // operation and resource filters are reset together after the table is emptied.
            UITools.ClearComboBox(rtgRoutingCombo, "0", "");
            UITools.ClearComboBox(rtgOprCombo, "0", "");
            UITools.ClearComboBox(rtgResCombo, "0", "");
            rtgRoutingCombo.Select("0", BoSearchKey.psk_ByValue);
            rtgResCombo.Select("0", BoSearchKey.psk_ByValue);
            rtgOprCombo.Select("0", BoSearchKey.psk_ByValue);
        }

        /// <summary>
        /// Works like ClearSelectionOnResourceProperties, but for operation properties with only
        /// routing and operation combos and without U_RtOpRscCode.
        /// </summary>
        public static void ClearSelectionOnOperPropertiesTab(Form frm, bool SaveDataToDbDataSource)
        {
            var dataSource = frm.DataSources;
            DataTables dataTables = dataSource.DataTables;
            var DBDataSources = dataSource.DBDataSources;
            var operPrpDt = dataTables.Item("OperPrpDT");
            if (SaveDataToDbDataSource)
            {
                var operPrpDBDS = DBDataSources.Item("@DORBEFEN_BOM13");
                var fieldsListForOperPrp = new List<String> {"U_PrpCode",
                    "U_RtgCode",
                    "U_OprCode",
                    "U_RtgOprCode"};
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operPrpDt, operPrpDBDS, fieldsListForOperPrp, "");
            }

            operPrpDt.Rows.Clear();
            var items = frm.Items;
            var rtgRoutingCombo = (items.Item("rtgOPCbx").Specific) as ComboBox;
            var operCombo = (items.Item("operOPCbx").Specific) as ComboBox;
            UITools.ClearComboBox(rtgRoutingCombo, "0", "");
            UITools.ClearComboBox(operCombo, "0", "");
            rtgRoutingCombo.Select("0", BoSearchKey.psk_ByValue);
            operCombo.Select("0", BoSearchKey.psk_ByValue);
        }
        /// <summary>
        /// Both child grids are cleared before the reload, so rows from a previously selected
        /// routing never remain.
        /// </summary>
        public static void RefreshSelectedRouting(Form frm, bool SaveDataToDbDataSource)
        {
            DataSource dataSource = frm.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DBDataSources dBDataSources = dataSource.DBDataSources;
            DBDataSource routingDataSource = dBDataSources.Item("@DORBEFEN_BOM11"),
                                     routingDataSourceOperations = dBDataSources.Item("@DORBEFEN_BOM12");

            DataTable routingOperationDataTable = dataTables.Item("OprGrdDT");

            DBDataSource routingDataSourceOpsRsc = dBDataSources.Item("@DORBEFEN_BOM16");

            DataTable routingOperationResorceDataTable = dataTables.Item("OprRscGrdDT");

            // Saving must come before the clears below; otherwise edits in either grid are lost.
            if (SaveDataToDbDataSource)
            {
                var fieldsAsListOpr =
                    new List<String> {"U_RtgCode", "U_OprCode", "U_RtgOprCode"};

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(routingOperationDataTable, routingDataSourceOperations, fieldsAsListOpr, "");
                var fieldsAsListOperRsc =
                    new List<String> {
                        "U_RtgCode",
                        "U_OprCode",
                        "U_RscCode",
                        "U_RtgOprCode",
                        "U_RtgOprRscCode"};

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(routingOperationResorceDataTable, routingDataSourceOpsRsc, fieldsAsListOperRsc, "");
            }

            routingOperationDataTable.Rows.Clear();
            routingOperationResorceDataTable.Rows.Clear();



            var matrix = (frm.Items.Item("Routings").Specific) as Matrix;

            // Starting from 0 in selection order returns the first selected matrix row, or -1 when
            // none is selected.
            int selectedRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
            if (selectedRow == -1)
            {
                // RoutingsSR holds a remembered row number; if it is empty both grids stay empty
                // and nothing is reloaded.
                var selectedRowDs = frm.DataSources.UserDataSources.Item("RoutingsSR");
                if (String.IsNullOrEmpty(selectedRowDs.Value))
                    return;

                selectedRow = Convert.ToInt32(selectedRowDs.Value.Trim());
                // The remembered row is selected again in the matrix, so the visible selection
                // matches the data being loaded.
                matrix.SelectRow(selectedRow, true, false);
            }

            var whereFields = new Dictionary<String, String>();
            // Matrix rows start at 1 while DB data source offsets start at 0, so selected row 3
            // reads the routing code at offset 2.
            whereFields.Add("U_RtgCode", routingDataSource.GetValue("U_RtgCode", selectedRow - 1).Trim());

            // Only operation rows whose U_RtgCode matches are copied back; the operation-resource
            // grid is left empty.
            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(routingOperationDataTable, routingDataSourceOperations, whereFields, null);

            // OperationName is filled for each row from its U_OprCode through GetOperationName,
            // before the overlay sequence step runs on the same table.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(routingOperationDataTable, "U_OprCode", "OperationName", GetOperationName);
            FillDynamiclyOperationOverlaySequence(routingOperationDataTable);
        }
    }
}
