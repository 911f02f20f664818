/*
 * Moves rows between the form's DataTables, which back the routing, operation, resource and
 * property grids, and the @DORBEFEN_BOM1x DBDataSources that hold the rows the form saves. Most
 * methods follow one order: copy a DataTable's rows back into its DBDataSource, passing a list of
 * code columns, then clear the DataTable, then optionally refill it from the DBDataSource filtered
 * on the selected routing's U_RtgCode. The selected Routings matrix row and operation grid row are
 * kept in the user data sources RoutingsSR and OprGrdSR, where "-1" marks no selection. After the
 * operations grid is refilled, FillDynamiclyOperationOverlaySequence computes its OprOverlaySeq
 * column.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using static CylaLia.ProcessForce.API.Tools.ItemUtils;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using static CylaLia.Core.UI.Tools.DataTableDbDataSourceTools;

    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Swaps the operations grid from one routing to another; oldValue and selectedRow are
        /// 1-based Routings matrix rows, with -1 meaning no routing.
        /// </summary>
        private static void SaveCopyRoutingOperations(int selectedRow, int oldValue, Form frm)
        {
            DBDataSource dtOpr = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM12");
            SAPbouiCOM.DataTable dtOprGrdDT = frm.DataSources.DataTables.Item("OprGrdDT");
            DBDataSource bomDt = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");
            // Rows are flushed only when a routing was previously shown, since otherwise the grid
            // holds no operations of any routing.
            if (oldValue != -1)
            {
                List<string> exceptCols = new List<string>();
                exceptCols.Add("U_RtgCode");
                // The same three-column list is used for @DORBEFEN_BOM12 in every other save path
                // in this class, so they stay consistent.
                List<string> columns = new List<string>() { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOprGrdDT, dtOpr, columns);
            }

            // Cleared in every case, so a selectedRow of -1 leaves the operations grid empty.
            dtOprGrdDT.Rows.Clear();

            if (selectedRow != -1)
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // Matrix rows are 1-based and DBDataSource offsets 0-based, so matrix row 3 reads
                // offset 2; the code is trimmed so the filter compares the bare value.
                dictionary.Add("U_RtgCode", bomDt.GetValue("U_RtgCode", (selectedRow - 1)).Trim());

                // Only @DORBEFEN_BOM12 rows whose U_RtgCode matches are copied in, and
                // FillOperations is passed as the per-copy callback.
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtOprGrdDT, dtOpr, dictionary, FillOperations);
                FillDynamiclyOperationOverlaySequence(dtOprGrdDT);
            }
        }

        /// <summary>
        /// For each row with a nonzero U_OprOverlayId, finds the row whose U_LineNum equals that id
        /// and writes that row's U_OprSequence into OprOverlaySeq; all other rows get an empty
        /// string. Example: row 0 has LineNum 1, sequence 10, overlay 0; row 1 has LineNum 2,
        /// sequence 20, overlay 1; row 1 gets "10" and row 0 gets "".
        /// </summary>
        public static void FillDynamiclyOperationOverlaySequence(SAPbouiCOM.DataTable dt)
        {
            // Values are read from the table's XML, where each cell is a ColumnUid element
            // followed by the element that holds its value.
            var RowsDescendants = XDocument.Parse(dt.GetAsXML()).Descendants().Where(p => p.Name.LocalName == "Row");

            // Item1 operation code, Item2 sequence, Item3 line number, Item4 overlay id, Item5
            // always 0, Item6 row index.
            List<Tuple<string, int, int, int, Int32, int>> templ = new List<Tuple<string, int, int, int, Int32, int>>();
            int i = 0;
            foreach (var rd in RowsDescendants)
            {
                // The value is the sibling node right after the matching ColumnUid element, cast
                // to XElement.
                var oprCode = ((XElement)rd.Descendants().FirstOrDefault(p => p.Name.LocalName == "ColumnUid" && p.Value == "U_OprCode").NextNode).Value;

                int sequenceValue = 0;
                var sequence = rd.Descendants().FirstOrDefault(p => p.Name.LocalName == "ColumnUid" && p.Value == "U_OprSequence");
                // TryParse leaves 0 for empty or non-numeric text, so a blank overlay id is
                // treated as no overlay and a blank sequence as 0.
                Int32.TryParse(((XElement)sequence.NextNode).Value, out sequenceValue);

                int lineNumValue = 0;
                var lineNum = rd.Descendants().FirstOrDefault(p => p.Name.LocalName == "ColumnUid" && p.Value == "U_LineNum");
                Int32.TryParse(((XElement)lineNum.NextNode).Value, out lineNumValue);

                int overlaid = 0;
                var overlaidId = rd.Descendants().FirstOrDefault(p => p.Name.LocalName == "ColumnUid" && p.Value == "U_OprOverlayId");
                Int32.TryParse(((XElement)overlaidId.NextNode).Value, out overlaid);


                var tuple = new Tuple<string, int, int, int, Int32, int>(oprCode, sequenceValue, lineNumValue, overlaid, 0, i);
                templ.Add(tuple);
                // i counts Row elements in document order and is used as the DataTable row index
                // in the final loop.
                i++;
            }

            Dictionary<int, int> overlaySequences = new Dictionary<int, int>();
            foreach (var zz in templ.Where(p => p.Item4 != 0))
            {
                // The first row with that line number wins; with no match the row gets no entry
                // and is blanked below.
                var found = templ.FirstOrDefault(p => p.Item3 == zz.Item4);
                if (found != null)
                {
                    // Item6 differs for every tuple, so Add never meets a duplicate key.
                    overlaySequences.Add(zz.Item6, found.Item2);
                }
            }

            // Every row is rewritten, so a value left from an earlier overlay is cleared when the
            // row no longer overlays anything.
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                if (overlaySequences.ContainsKey(j))
                {
                    dt.SetValue("OprOverlaySeq", j, overlaySequences[j].ToString());
                }
                else
                {
                    dt.SetValue("OprOverlaySeq", j, string.Empty);
                }
            }
        }

        /// <summary>
        /// Optionally saves the routing, operation and operation-resource grids, then empties all
        /// three and clears the selection of the Routings matrix and operation grid, storing "-1"
        /// for each.
        /// </summary>
        public static void ClearSelectionOnRoutingsTab(Form frm, bool SaveDataToDbDataSource)
        {
            DataSource dataSource = frm.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable RtgGrdDT = dataTables.Item("RtgHeadDT");
            SAPbouiCOM.DataTable OprGrdDT = dataTables.Item("OprGrdDT");
            SAPbouiCOM.DataTable OprRscGrdDT = dataTables.Item("OprRscGrdDT");

            // Saving has to come before the Rows.Clear calls below, or edits in these grids are
            // dropped.
            if (SaveDataToDbDataSource)
            {
                SAPbouiCOM.DBDataSources dboxs = dataSource.DBDataSources;
                SAPbouiCOM.DBDataSource dtRtg = dboxs.Item("@DORBEFEN_BOM11");
                // The routing header table gets only U_RtgCode; operations get three columns and
                // operation resources five.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(RtgGrdDT, dtRtg, new List<string>() { "U_RtgCode" });

                SAPbouiCOM.DBDataSource dtOprDT = dboxs.Item("@DORBEFEN_BOM12");
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprGrdDT, dtOprDT, new List<string>() { "U_RtgCode", "U_OprCode", "U_RtgOprCode" });

                SAPbouiCOM.DBDataSource dbOprRscDT = dboxs.Item("@DORBEFEN_BOM16");
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprRscGrdDT, dbOprRscDT, new List<string>() { "U_RtgCode", "U_OprCode", "U_RscCode", "U_RtgOprCode", "U_RtgOprRscCode" });
            }

            RtgGrdDT.Rows.Clear();
            OprGrdDT.Rows.Clear();
            OprRscGrdDT.Rows.Clear();

            Matrix mtrxRtg = frm.Items.Item("Routings").Specific as Matrix;
            SAPbouiCOM.UserDataSource userDataSource = dataSource.UserDataSources.Item("RoutingsSR");
            mtrxRtg.ClearSelections();
            // RefreshSelectedRouting reads this "-1" and then leaves the grids empty.
            userDataSource.Value = "-1";

            Grid grdOper = frm.Items.Item("OprGrd").Specific as Grid;
            SAPbouiCOM.UserDataSource userDS = dataSource.UserDataSources.Item("OprGrdSR");
            grdOper.Rows.SelectedRows.Clear();
            userDS.Value = "-1";
        }

        public static void ClearSelectionOnOperPropertiesTab(Form frm, bool SaveDataToDbDataSource)
        {
            DataSource dataSource = frm.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DBDataSources dboxs = dataSource.DBDataSources;
            SAPbouiCOM.DataTable dt = dataTables.Item("OperPrpDT");

            SAPbouiCOM.ComboBox cmbBoxRot;
            if (SaveDataToDbDataSource)
            {
                SAPbouiCOM.DBDataSource dtOprProp = dboxs.Item("@DORBEFEN_BOM13");
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dtOprProp, new List<string>() { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode" });
            }

            dt.Rows.Clear();

            var itexms = frm.Items;
            cmbBoxRot = itexms.Item("rtgOPCbx").Specific as ComboBox;
            ComboBox cmbBoxOpr = itexms.Item("operOPCbx").Specific as ComboBox;
            // Each combo box is cleared with "0" and an empty string, and the Select calls below
            // then pick the value "0".
            UITools.ClearComboBox(cmbBoxRot, "0", "");
            UITools.ClearComboBox(cmbBoxOpr, "0", "");
            cmbBoxRot.Select("0", BoSearchKey.psk_ByValue);
            cmbBoxOpr.Select("0", BoSearchKey.psk_ByValue);
        }

        public static void ClearSelectionOnResourceProperties(Form frm, bool SavedataToDbDataSource)
        {
            SAPbouiCOM.DataTable dtRes = frm.DataSources.DataTables.Item("ResPropDT");
            SAPbouiCOM.ComboBox cmbBoxRot;
            SAPbouiCOM.ComboBox cmbBoxOpr;
            if (SavedataToDbDataSource)
            {
                SAPbouiCOM.DBDataSource oprRscProp = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtRes, oprRscProp, new List<string>() { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_RtOpRscCode" });
            }

            dtRes.Rows.Clear();
            cmbBoxRot = frm.Items.Item("rtgRPCbx").Specific as SAPbouiCOM.ComboBox;
            cmbBoxOpr = frm.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ComboBox cmbBoxRes = frm.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox;
            UITools.ClearComboBox(cmbBoxRot, "0", "");
            UITools.ClearComboBox(cmbBoxOpr, "0", "");
            UITools.ClearComboBox(cmbBoxRes, "0", "");
            cmbBoxRot.Select("0", BoSearchKey.psk_ByValue);
            cmbBoxRes.Select("0", BoSearchKey.psk_ByValue);
            cmbBoxOpr.Select("0", BoSearchKey.psk_ByValue);
        }

        /// <summary>
        /// Optionally saves the operation and operation-resource grids, empties both, and reloads
        /// only the operations of the routing selected in the matrix, or of the one remembered in
        /// RoutingsSR; the resource grid is left empty.
        /// </summary>
        public static void RefreshSelectedRouting(Form frm, bool SaveDataToDbDataSource)
        {
            DataSource dataSource = frm.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DBDataSources dboxs = dataSource.DBDataSources;

            SAPbouiCOM.DBDataSource dtHeadRtg = dboxs.Item("@DORBEFEN_BOM11");
            SAPbouiCOM.DBDataSource dtOpr = dboxs.Item("@DORBEFEN_BOM12");
            SAPbouiCOM.DataTable dtOprGrdDT = dataTables.Item("OprGrdDT");

            SAPbouiCOM.DBDataSource dtOprRsc = dboxs.Item("@DORBEFEN_BOM16");
            SAPbouiCOM.DataTable dtOprRscGrdDT = dataTables.Item("OprRscGrdDT");

            if (SaveDataToDbDataSource)
            {
                List<string> operation = new List<string>() { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOprGrdDT, dtOpr, operation);

                List<string> oprRsc = new List<string>() { "U_RtgCode", "U_OprCode", "U_RscCode", "U_RtgOprCode", "U_RtgOprRscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOprRscGrdDT, dtOprRsc, oprRsc);
            }

            dtOprGrdDT.Rows.Clear();
            dtOprRscGrdDT.Rows.Clear();

            Matrix mtx = frm.Items.Item("Routings").Specific as Matrix;
            // Starting from 0, this gives the first selected row in selection order, or -1 when
            // none is selected.
            int selectedRow = mtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);

            if (selectedRow == -1)
            {
                SAPbouiCOM.UserDataSource srtgUsrDS = frm.DataSources.UserDataSources.Item("RoutingsSR");
                // With nothing remembered, the method ends with both grids empty.
                if (string.IsNullOrEmpty(srtgUsrDS.Value)) return;
                // A stored "-1" means the selection was cleared, so the grids stay empty.
                selectedRow = Convert.ToInt32(srtgUsrDS.Value.Trim());
                if (selectedRow == -1) return;
                // The remembered row is selected again so the matrix matches the operations that
                // are loaded.
                mtx.SelectRow(selectedRow, true, false);
            }

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("U_RtgCode", dtHeadRtg.GetValue("U_RtgCode", (selectedRow - 1)).Trim());

            // No callback is passed here, unlike SaveCopyRoutingOperations; operation names are
            // filled in the next step.
            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtOprGrdDT, dtOpr, dictionary, null);

            // Fills the OperationName column from each row's U_OprCode through GetOperationName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dtOprGrdDT, "U_OprCode", "OperationName", GetOperationName);

            FillDynamiclyOperationOverlaySequence(dtOprGrdDT);
        }

        public static void SaveOperationBindDataTablesToDbDataSource(Form frm, bool clearDataTables)
        {
            SAPbouiCOM.DataTable dtOBOProp = frm.DataSources.DataTables.Item("OBPprpDT");
            SAPbouiCOM.DBDataSource dbOBOProp = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM15");
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOBOProp, dbOBOProp, new List<string>() { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_IOOprCode" });
            if (clearDataTables)
            {
                dtOBOProp.Rows.Clear();
            }
        }

        /// <summary>
        /// Copies five grids (operations, operation resources, operation properties, resource
        /// properties and OBPprpDT) into their DBDataSources; RtgHeadDT is not among them. With the
        /// default false the grids keep their rows.
        /// </summary>
        public static void SaveAllDataTablesToDbDataSource(Form frm, bool clearDataTables = false)
        {
            DataSource dataSource = frm.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DBDataSources dboxs = dataSource.DBDataSources;

            SAPbouiCOM.DBDataSource oprDt = dboxs.Item("@DORBEFEN_BOM12");
            SAPbouiCOM.DataTable oprDataTable = dataTables.Item("OprGrdDT");

            List<string> operations = new List<string>() { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprDataTable, oprDt, operations);

            if (clearDataTables)
            {
                oprDataTable.Rows.Clear();
            }

            SAPbouiCOM.DBDataSource oprRscDt = dboxs.Item("@DORBEFEN_BOM16");
            SAPbouiCOM.DataTable oprRscDataTable = dataTables.Item("OprRscGrdDT");

            List<string> oprResources = new List<string>() { "U_RtgCode", "U_OprCode", "U_RscCode", "U_RtgOprCode", "U_RtgOprRscCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDataTable, oprRscDt, oprResources);

            if (clearDataTables)
            {
                oprRscDataTable.Rows.Clear();
            }

            SAPbouiCOM.DataTable OperPrpDT = dataTables.Item("OperPrpDT");
            SAPbouiCOM.DBDataSource dbPrpDt = dboxs.Item("@DORBEFEN_BOM13");

            List<string> oprPrps = new List<string>() { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OperPrpDT, dbPrpDt, oprPrps);

            if (clearDataTables)
            {
                OperPrpDT.Rows.Clear();
            }

            SAPbouiCOM.DataTable dtRes = dataTables.Item("ResPropDT");
            SAPbouiCOM.DBDataSource dtResPrp = dboxs.Item("@DORBEFEN_BOM17");

            List<string> resPrps = new List<string>() { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_RtOpRscCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtRes, dtResPrp, resPrps);

            if (clearDataTables)
            {
                dtRes.Rows.Clear();
            }

            SAPbouiCOM.DataTable dtOBOProp = dataTables.Item("OBPprpDT");
            SAPbouiCOM.DBDataSource dbOBOProp = dboxs.Item("@DORBEFEN_BOM15");

            List<string> oboPrps = new List<string>() { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_IOOprCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOBOProp, dbOBOProp, oboPrps);

            if (clearDataTables)
            {
                dtOBOProp.Rows.Clear();
            }
        }

        /// <summary>
        /// Looks up the routing whose U_RtgCode equals RtgInPrpDS, writes RtgTInstDS into its
        /// U_TechInstructions, and pushes that row back into the Routings matrix. Returns false if
        /// any step throws, otherwise true, including when no routing matches.
        /// </summary>
        public static bool SetTechInstructionsIntoUDS(Form frm)
        {
            try
            {
                SAPbouiCOM.UserDataSource techDataSource = frm.DataSources.UserDataSources.Item("RtgTInstDS");
                SAPbouiCOM.UserDataSource srtgUsrDS = frm.DataSources.UserDataSources.Item("RtgInPrpDS");

                DBDataSource dtHeadRtg = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM11");

                Matrix mtx = frm.Items.Item("Routings").Specific;
                string selectCode = srtgUsrDS.Value.Trim();

                int resultRowNumber = 0;
                // Linear search; when no code matches, resultRowNumber ends equal to Size.
                for (int i = 0; i < dtHeadRtg.Size; i++)
                {
                    if (dtHeadRtg.GetValue("U_RtgCode", i).Trim() == selectCode)
                        break;
                    resultRowNumber++;
                }
                if (resultRowNumber != dtHeadRtg.Size)
                {
                    // GetLineData loads the matrix row (1-based, hence +1) into the data source at
                    // the current Offset. After the field is set, SetLineData writes it back to
                    // the matrix, and Offset is then restored to 0.
                    dtHeadRtg.Offset = resultRowNumber;
                    mtx.GetLineData(resultRowNumber + 1);
                    dtHeadRtg.SetValue("U_TechInstructions", resultRowNumber, techDataSource.Value.Trim().ToString());
                    mtx.SetLineData(resultRowNumber + 1);
                    dtHeadRtg.Offset = 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets WordName from U_WordCode through Technology.GetWordName for each row; rows with an
        /// empty code keep their existing WordName.
        /// </summary>
        public static void FillWordCodesNamesOperation(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string wordCode = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(wordCode))
                {
                    string wordName = Technology.GetWordName("", wordCode);
                    DT.SetValue("WordName", i, wordName);
                }

            }


        }

        /// <summary>
        /// Same lookup as for operations, used on the resource properties table.
        /// </summary>
        public static void FillWordCodesNamesResources(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string wordCode = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(wordCode))
                {
                    string wordName = Technology.GetWordName("", wordCode);
                    DT.SetValue("WordName", i, wordName);
                }

            }
        }

        /// <summary>
        /// Same lookup again, used on the input/output properties table.
        /// </summary>
        public static void FillWordCodesNamesIOProp(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string wordCode = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(wordCode))
                {
                    string wordName = Technology.GetWordName("", wordCode);
                    DT.SetValue("WordName", i, wordName);
                }

            }
        }

        /// <summary>
        /// With a dynamic argument the string.IsNullOrEmpty call is bound at run time, so a value
        /// that is not a string or null raises a binder exception.
        /// </summary>
        private bool IsStringValueNotEmpty(dynamic value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
