/*
 * Syncs the bill-of-materials technology form's editable grid DataTables with the DBDataSources
 * that hold the data. Every save path copies a DataTable into its matching DBDataSource, passing a
 * list of field names to exclude, and may then empty the DataTable. RefreshSelectedRouting saves
 * and clears the operation and operation-resource grids, finds the selected routing row, and
 * reloads the operation grid with only that routing's operations.
 * ClearSelectionOnResourceProperties saves and clears the resource-property grid and resets three
 * combo boxes to the value "0". Because the DataTables are only working copies, a save has to run
 * before a clear, or unsaved grid edits are lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Empties the resource-property grid (ResPropDT) and resets the routing, operation and
        /// resource combo boxes so that no resource is selected.
        /// </summary>
        public static void ClearSelectionOnResourceProperties(SAPbouiCOM.Form frm, bool SavedataToDbDataSource)
        {

            SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("ResPropDT");

            // When the flag is false, rows edited in ResPropDT are dropped without being written
            // to @DORBEFEN_BOM17.
            if (SavedataToDbDataSource)
            {
                SAPbouiCOM.DBDataSource ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");

                // These field names are passed as exclusions to the copy, so the DataTable's
                // values for them are not written into the DBDataSource.
                List<string> excludedFields = new List<string>();
                excludedFields.Add("U_PrpCode");
                excludedFields.Add("U_RtgCode");
                excludedFields.Add("U_OprCode");
                excludedFields.Add("U_RtgOprCode");
                excludedFields.Add("U_RtOpRscCode");
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, excludedFields);
            }

            // Clearing must come after the copy above, since the copy reads these rows.
            dt.Rows.Clear();


            SAPbouiCOM.ComboBox cmbxRtg =  frm.Items.Item("rtgRPCbx").Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ComboBox cmbxRtgOpr = frm.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ComboBox cmbxRsc = frm.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox;

            // Each combo box is cleared with "0" and an empty description passed in, and the
            // Select calls below then pick the entry whose value is "0".
            UITools.ClearComboBox(cmbxRtg, "0", "");
            UITools.ClearComboBox(cmbxRtgOpr, "0", "");
            UITools.ClearComboBox(cmbxRsc, "0", "");

            cmbxRtg.Select("0", SAPbouiCOM.BoSearchKey.psk_ByValue);
            cmbxRsc.Select("0", SAPbouiCOM.BoSearchKey.psk_ByValue);
            cmbxRtgOpr.Select("0", SAPbouiCOM.BoSearchKey.psk_ByValue);

        }


        /// <summary>
        /// Rebuilds the operation grid for the routing selected in the Routings matrix, saving the
        /// current operation and resource grids first if asked.
        /// </summary>
        public static void RefreshSelectedRouting(SAPbouiCOM.Form frm, bool SaveDataToDbDataSource)
        {
            SAPbouiCOM.DataTables dts = frm.DataSources.DataTables;
            SAPbouiCOM.DBDataSources dss = frm.DataSources.DBDataSources;

            SAPbouiCOM.DBDataSource dsRtg = dss.Item("@DORBEFEN_BOM11");
            SAPbouiCOM.DBDataSource dsRtgOpr = dss.Item("@DORBEFEN_BOM12");
            SAPbouiCOM.DataTable dtRtgOpr = dts.Item("OprGrdDT");
            SAPbouiCOM.DBDataSource dsRtgOprRsc = dss.Item("@DORBEFEN_BOM16");
            SAPbouiCOM.DataTable dtRtgOprRsc = dts.Item("OprRscGrdDT");

            // Both grids are written back before they are cleared below, so edits for the
            // previously selected routing survive the switch.
            if (SaveDataToDbDataSource)
            {
                List<string> excludedFields = new List<string>();
                excludedFields.Add("U_RtgCode");
                excludedFields.Add("U_OprCode");
                excludedFields.Add("U_RtgOprCode");
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtRtgOpr, dsRtgOpr, excludedFields);

                List<string> excludedFields1 = new List<string>();
                excludedFields1.Add("U_RtgCode");
                excludedFields1.Add("U_OprCode");
                excludedFields1.Add("U_RscCode");
                excludedFields1.Add("U_RtgOprCode");
                excludedFields1.Add("U_RtgOprRscCode");
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtRtgOprRsc, dsRtgOprRsc, excludedFields1);
            }

            // Both grids are cleared whatever the flag is, but only the operation grid is reloaded
            // here; the resource grid stays empty.
            dtRtgOpr.Rows.Clear();
            dtRtgOprRsc.Rows.Clear();

            SAPbouiCOM.Matrix mtxRtg =  frm.Items.Item("Routings").Specific as SAPbouiCOM.Matrix;
            // Returns the first selected matrix row in selection order, or -1 when no row is
            // selected.
            int selectedRow = mtxRtg.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            if (selectedRow == -1)
            {
                // With nothing selected, the row number stored in RoutingsSR is used instead; if
                // that is empty the method returns, leaving both grids empty.
                SAPbouiCOM.UserDataSource userDataSourceSR = frm.DataSources.UserDataSources.Item("RoutingsSR");
                if (String.IsNullOrEmpty(userDataSourceSR.Value))
                    return;
                else
                {
                    // Convert.ToInt32 throws if the stored value is not a whole number; the row is
                    // then selected again in the matrix so the display matches the loaded data.
                    selectedRow = Convert.ToInt32(userDataSourceSR.Value.Trim());
                    mtxRtg.SelectRow(selectedRow, true, false);
                }

            }


          
            
                    Dictionary<string, string> RtgFilter = new Dictionary<string, string>();
                    // Matrix rows start at 1 while DBDataSource offsets start at 0, so matrix row
                    // 3 reads the routing code at offset 2.
                    RtgFilter.Add("U_RtgCode", dsRtg.GetValue("U_RtgCode", selectedRow - 1).Trim());

                    // Only @DORBEFEN_BOM12 rows whose U_RtgCode matches the selected routing are
                    // copied into the operation grid.
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtRtgOpr, dsRtgOpr, RtgFilter);
                    // Fills the display-only OperationName column by passing each row's U_OprCode
                    // to GetOperationName.
                    DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dtRtgOpr, "U_OprCode", "OperationName", GetOperationName);

                    FillDynamiclyOperationOverlaySequence(dtRtgOpr);

                
            

        }


        public static void SaveOperationBindDataTablesToDbDataSource(SAPbouiCOM.Form frm, bool clearDataTables)
        {

            SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("OBPprpDT");
            SAPbouiCOM.DBDataSource ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM15");
            List<string> excludedFields = new List<string>();
            excludedFields.Add("U_PrpCode");
            excludedFields.Add("U_RtgCode");
            excludedFields.Add("U_OprCode");
            excludedFields.Add("U_RtgOprCode");
            excludedFields.Add("U_IOOprCode");
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, excludedFields);
            if (clearDataTables)
            {
                dt.Rows.Clear();
            }
        }

        /// <summary>
        /// Writes all five grid DataTables into their DBDataSources in this order: operations,
        /// operation resources, operation properties, resource properties, then OBPprpDT.
        /// </summary>
        public static void SaveAllDataTablesToDbDataSource(SAPbouiCOM.Form frm, bool clearDataTables)
        {
            SAPbouiCOM.DataTables dts = frm.DataSources.DataTables;
            SAPbouiCOM.DBDataSources dss = frm.DataSources.DBDataSources;

            SAPbouiCOM.DBDataSource dsRtgOpr = dss.Item("@DORBEFEN_BOM12");
            SAPbouiCOM.DataTable dtRtgOpr = dts.Item("OprGrdDT");
            List<string> excludedFields = new List<string>();
            excludedFields.Add("U_RtgCode");
            excludedFields.Add("U_OprCode");
            excludedFields.Add("U_RtgOprCode");
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtRtgOpr, dsRtgOpr, excludedFields);
            // Each grid is cleared only after its own copy has finished, so a later copy never
            // reads an emptied table.
            if (clearDataTables)
            {
                dtRtgOpr.Rows.Clear();
            }


            SAPbouiCOM.DBDataSource dsRtgOprRsc = dss.Item("@DORBEFEN_BOM16");
            SAPbouiCOM.DataTable dtRtgOprRsc = dts.Item("OprRscGrdDT");
            List<string> excludedFields1 = new List<string>();
            excludedFields1.Add("U_RtgCode");
            excludedFields1.Add("U_OprCode");
            excludedFields1.Add("U_RscCode");
            excludedFields1.Add("U_RtgOprCode");
            excludedFields1.Add("U_RtgOprRscCode");
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtRtgOprRsc, dsRtgOprRsc, excludedFields1);
            if (clearDataTables)
            {
                dtRtgOprRsc.Rows.Clear();
            }


            // Operation properties use the same exclusions as operations, with U_PrpCode added.
            SAPbouiCOM.DataTable dtOpPrp = dts.Item("OperPrpDT");
            SAPbouiCOM.DBDataSource dsOpPrp = dss.Item("@DORBEFEN_BOM13");
            List<string> excludedFields2 = new List<string>();
            excludedFields2.Add("U_PrpCode");
            excludedFields2.Add("U_RtgCode");
            excludedFields2.Add("U_OprCode");
            excludedFields2.Add("U_RtgOprCode");
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOpPrp, dsOpPrp, excludedFields2);
            if (clearDataTables)
            {
                dtOpPrp.Rows.Clear();
            }


            // Same pair and exclusions as in ClearSelectionOnResourceProperties.
            SAPbouiCOM.DataTable dtRscPrp = dts.Item("ResPropDT");
            SAPbouiCOM.DBDataSource dsRscPrp = dss.Item("@DORBEFEN_BOM17");
            List<string> excludedFields3 = new List<string>();
            excludedFields3.Add("U_PrpCode");
            excludedFields3.Add("U_RtgCode");
            excludedFields3.Add("U_OprCode");
            excludedFields3.Add("U_RtgOprCode");
            excludedFields3.Add("U_RtOpRscCode");
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtRscPrp, dsRscPrp, excludedFields3);
            if (clearDataTables)
            {
                dtRscPrp.Rows.Clear();
            }


            // Same pair and exclusions as in SaveOperationBindDataTablesToDbDataSource.
            SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("OBPprpDT");
            SAPbouiCOM.DBDataSource ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM15");
            List<string> excludedFields4 = new List<string>();
            excludedFields4.Add("U_PrpCode");
            excludedFields4.Add("U_RtgCode");
            excludedFields4.Add("U_OprCode");
            excludedFields4.Add("U_RtgOprCode");
            excludedFields4.Add("U_IOOprCode");
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, excludedFields4);
            if (clearDataTables)
            {
                dt.Rows.Clear();
            }

        }




    }
}
