/*
 * Keeps the CurrMat material grid of a maintenance order form in step with the route step number
 * held in the RTempMO user data source. Rows pass through the CurrMat data table. Matrix edits are
 * flushed into it and copied into the document's RouteMaterials lines for the step they were shown
 * for. The table is then refilled, either from that step's own lines plus one blank entry row or
 * from the materials of the maintenance order linked to the step. The document is read from the
 * form with LoadFromForm and written back with LoadToForm at the end, which is how write-back
 * edits and any added blank line reach the form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// Refills the CurrMat grid for the route step whose number is held in the RTempMO user
        /// data source. Grid edits for the step shown last are first written back into the
        /// document's route material lines; in add mode, and for a step naming no order, the grid
        /// is then rebuilt from the document.
        /// Otherwise the grid shows the materials of the maintenance order linked to the step. With
        /// loadFromMatrix set to false, current matrix edits are not flushed before reading.
        /// </summary>
        internal static void LoadRouteMaterials(SAPbouiCOM.Form form, bool loadFromMatrix = true)
        {
            try
            {
                // Freezing stops the form redrawing while the table and matrix are rebuilt row by
                // row; the inner finally unfreezes it, including on the early return for a missing
                // step.
                form.Freeze(true);
                var formItems = form.Items;
                var mtxRouteMaterialItem = formItems.Item("CurrMat");
                var mtxRouteMaterial = mtxRouteMaterialItem.Specific as SAPbouiCOM.Matrix;
                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                // The matrix exchanges its rows with this table of the same name through
                // FlushToDataSource and LoadFromDataSourceEx; every read and write in this method
                // goes through the table.
                var routeMaterialDataTable = dataTables.Item("CurrMat");
                var routeMaterialRows = routeMaterialDataTable.Rows;

                var userDataSources = dataSources.UserDataSources;
                var udsMatListCode = userDataSources.Item("RMLCode");
                var udsMatListDesc = userDataSources.Item("RMLDesc");
                var udsMatListClass = userDataSources.Item("RMLClass");
                // RMLCode, RMLDesc and RMLClass receive the material list code, description and
                // class of whatever the grid ends up showing.
                var udsRTempMO = userDataSources.Item("RTempMO");
                try
                {
                    var isAdd = form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                    // Code and description are blanked up front, so a step with no lines or no
                    // loaded order shows none; the class source is only overwritten when new
                    // values are found.
                    udsMatListCode.ValueEx = "";
                    udsMatListDesc.ValueEx = "";
                    // Clearing before the flush leaves the table holding exactly the matrix's rows
                    // once FlushToDataSource runs; with loadFromMatrix false it stays empty, so no
                    // write-back happens below.
                    routeMaterialRows.Clear();
                    int mainLine = -1;
                    // An empty, non-numeric or negative value counts as no step: "" or "abc" gives
                    // -1.
                    if (string.IsNullOrEmpty(udsRTempMO.ValueEx) || !int.TryParse(udsRTempMO.ValueEx, out mainLine)) {
                        mainLine = -1;
                    }

                    if (mainLine < 0)
                    {
                        // With no step the grid is loaded from the just-cleared table, so it ends
                        // empty; the return skips the document entirely, while the finally still
                        // runs.
                        mtxRouteMaterial.LoadFromDataSourceEx(false);
                        return;
                    }
                    if (loadFromMatrix) {
                        // Pulls the user's current matrix edits into the table so they can be
                        // copied into the document below.
                        mtxRouteMaterial.FlushToDataSource();
                    }
                    IMaintenanceOrder document = UdoFactoryClass.CreateDocument("", ObjectTypes.ptk_MaintenanceOrder);
                    // The document mirrors the form's data sources; nothing changed on it is
                    // visible on the form until LoadToForm at the end.
                    document.LoadFromForm(form);
                    // A step that names no order shows its own lines, as in add mode. The rows flushed
                    // above are written back in every mode (an order's rows carry MainLineNo -1).
                    var ownLines = isAdd || !document.RouteMaintenanceOrders.Any(x => x.U_LineNum == mainLine && !string.IsNullOrWhiteSpace(x.U_MO));
                    if (loadFromMatrix) {
                        if (routeMaterialRows.Count > 0) {
                            // Rows built by this method all carry the same MainLineNo, so the
                            // first row tells which step they were shown for; switching from step
                            // 2 to step 3 gives rowMainLine 2 and mainLine 3.
                            int rowMainLine = routeMaterialDataTable.GetValue("MainLineNo", 0);
                            if (rowMainLine != mainLine){
                                // The matrix is emptied when the step changed; the table still
                                // holds the flushed rows used for the write-back.
                                mtxRouteMaterial.Clear();
                            }
                            if (rowMainLine != -1){
                                var rowCount = document.RouteMaterials.Count;
                                // Maps each of the shown step's document lines from U_LineNum to
                                // its index, so a grid row finds its line by LineNo; lines at
                                // indexes 4 and 5 with U_LineNum 7 and 8 give {7→4, 8→5}.
                                // Dictionary.Add throws if two lines of the step share a
                                // U_LineNum.
                                var dictLineNumUDOLine = new Dictionary<int, int>();
                                for (int i = rowCount - 1; i >= 0; i--){
                                    document.RouteMaterials.SetCurrentLine(i);
                                    if (document.RouteMaterials.U_MainOrderLineNo == rowMainLine){
                                        dictLineNumUDOLine.Add(document.RouteMaterials.U_LineNum, i);
                                    }
                                }
                                var count = routeMaterialRows.Count;
                                for (int i = 0; i < count; i++){
                                    var rowLineNumber = -1;
                                    var udoCurrentLine = -1;
                                    var lineNumberFromDT = routeMaterialDataTable.GetValue("LineNo", i);
                                    // A row whose LineNo is 0 is skipped and its content is not
                                    // saved.
                                    if (!(lineNumberFromDT == 0))
                                    {
                                        rowLineNumber = lineNumberFromDT;
                                        var lineFound = dictLineNumUDOLine.TryGetValue(rowLineNumber, out udoCurrentLine);
                                        if (!lineFound)
                                        {
                                            // A LineNo not among the step's lines is the entry
                                            // row, which is bound to the document's last line;
                                            // that line is filled here and a fresh blank line is
                                            // appended after it.
                                            udoCurrentLine = document.RouteMaterials.Count - 1;
                                        }
                                        document.RouteMaterials.SetCurrentLine(udoCurrentLine);
                                        // Setting the step number is what ties a newly filled
                                        // entry line to the step.
                                        document.RouteMaterials.U_MainOrderLineNo = rowMainLine;

                                        document.RouteMaterials.U_ItemCode = routeMaterialDataTable.GetValue("ItemCode", i);
                                        document.RouteMaterials.U_RevisionCode = routeMaterialDataTable.GetValue("RevCode", i);
                                        document.RouteMaterials.U_ItemName = routeMaterialDataTable.GetValue("ItemName", i);
                                        document.RouteMaterials.U_MICode = routeMaterialDataTable.GetValue("MICode", i);
                                        document.RouteMaterials.U_MIName = routeMaterialDataTable.GetValue("MIName", i);
                                        document.RouteMaterials.U_SerialNo = routeMaterialDataTable.GetValue("SerialNo", i);
                                        document.RouteMaterials.U_EquipmentCard = routeMaterialDataTable.GetValue("EQCard", i);
                                        document.RouteMaterials.U_Quantity = routeMaterialDataTable.GetValue("Quantity", i);
                                        document.RouteMaterials.U_UoM = routeMaterialDataTable.GetValue("UoM", i);
                                        document.RouteMaterials.U_WhsCode = routeMaterialDataTable.GetValue("WhsCode", i);
                                        document.RouteMaterials.U_IssueType = routeMaterialDataTable.GetValue("IssueType", i);
                                        document.RouteMaterials.U_Hours = routeMaterialDataTable.GetValue("Hours", i);
                                        document.RouteMaterials.U_TotalHours = routeMaterialDataTable.GetValue("TotalHours", i);
                                        // Any Safety value other than "Y", empty included, is
                                        // saved as No.
                                        document.RouteMaterials.U_Safety = routeMaterialDataTable.GetValue("Safety", i) == "Y" ? YesNoType.ntYes : YesNoType.ntNo;
                                        if (!lineFound) {
                                            // Appending only after filling keeps a blank last line
                                            // available for the next entry row.
                                            document.RouteMaterials.Add();
                                        }
                                    }
                                }
                            }
                            // The table is emptied again so either branch below rebuilds it from
                            // no rows.
                            routeMaterialRows.Clear();
                        }
                    }
                    // Rebuilds rows from the document's lines for the step, in document order.
                    if (ownLines) {
                        for (int i = 0, n = document.RouteMaterials.Count; i < n; ++i)
                        {
                            document.RouteMaterials.SetCurrentLine(i);
                            if (document.RouteMaterials.U_MainOrderLineNo== mainLine)
                            {   
                                routeMaterialRows.Add();
                                var count = routeMaterialRows.Count - 1;
                                // The material list values come from the step's first line only;
                                // later lines' values are ignored.
                                if(count==0){
                                        udsMatListCode.ValueEx=document.RouteMaterials.U_MaterialListCode;
                                        udsMatListDesc.ValueEx=document.RouteMaterials.U_MaterialListDesc;
                                        udsMatListClass.ValueEx=document.RouteMaterials.U_MaterialListClass;
                                }
                                // RowNo is the 1-based position; LineNo and MainLineNo carry the
                                // keys the write-back uses to find the line again.
                                routeMaterialDataTable.SetValue("RowNo", count, count + 1);
                                routeMaterialDataTable.SetValue("LineNo", count, document.RouteMaterials.U_LineNum);
                                routeMaterialDataTable.SetValue("MainLineNo", count, document.RouteMaterials.U_MainOrderLineNo);
                                routeMaterialDataTable.SetValue("ItemCode", count, document.RouteMaterials.U_ItemCode);
                                routeMaterialDataTable.SetValue("RevCode", count, document.RouteMaterials.U_RevisionCode);
                                routeMaterialDataTable.SetValue("ItemName", count, document.RouteMaterials.U_ItemName);
                                routeMaterialDataTable.SetValue("MICode", count, document.RouteMaterials.U_MICode);
                                routeMaterialDataTable.SetValue("MIName", count, document.RouteMaterials.U_MIName);
                                routeMaterialDataTable.SetValue("SerialNo", count, document.RouteMaterials.U_SerialNo);
                                routeMaterialDataTable.SetValue("EQCard", count, document.RouteMaterials.U_EquipmentCard);
                                // If the stored quantity is text it is parsed with the invariant
                                // culture, so "2.5" gives 2.5 under any regional setting.
                                routeMaterialDataTable.SetValue("Quantity", count, Convert.ToDouble(document.RouteMaterials.U_Quantity, CultureInfo.InvariantCulture));
                                routeMaterialDataTable.SetValue("UoM", count, document.RouteMaterials.U_UoM);
                                routeMaterialDataTable.SetValue("WhsCode", count, document.RouteMaterials.U_WhsCode);
                                routeMaterialDataTable.SetValue("IssueType", count, document.RouteMaterials.U_IssueType);
                                routeMaterialDataTable.SetValue("Hours", count, document.RouteMaterials.U_Hours);
                                routeMaterialDataTable.SetValue("TotalHours", count, document.RouteMaterials.U_TotalHours);
                                routeMaterialDataTable.SetValue("Safety",count,document.RouteMaterials.U_Safety == YesNoType.ntYes ? "Y" : "N");

                            }
                        }
                        var lastItemCode = "";
                        if (routeMaterialRows.Count > 0) {
                            lastItemCode = routeMaterialDataTable.GetValue("ItemCode", routeMaterialRows.Count - 1);
                        }
                        // An entry row is added when the step has no lines or the last shown line
                        // has an item code; if the last row already lacks an item it serves as the
                        // entry row. Three filled lines give four rows, the fourth blank.
                        if (routeMaterialRows.Count == 0||!string.IsNullOrEmpty(lastItemCode)) {
                            // The entry row is bound to the document's last line, an empty one (added
                            // after a found order's lines), and shows the selected step (the line takes
                            // it when filled, so no blank line is saved).
                            document.RouteMaterials.SetCurrentLine(document.RouteMaterials.Count - 1);
                            // Only a filled last line triggers Add, so repeated reloads reuse one
                            // blank line instead of appending another each time.
                            if (document.RouteMaterials.IsRowFilled()) document.RouteMaterials.Add();
                            routeMaterialRows.Add();
                            var count = routeMaterialRows.Count - 1;
                            // The entry row gets no RowNo; its LineNo is the last document line's,
                            // which the write-back lookup does not find among the step's lines and
                            // so sends to the last line.
                            routeMaterialDataTable.SetValue("LineNo", count, document.RouteMaterials.U_LineNum);
                            routeMaterialDataTable.SetValue("MainLineNo", count, mainLine);
                        }
                    }
                    else
                    {
                        IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptk_MaintenanceOrder);
                        // The linked order is read by position: step N uses the route order line
                        // at index N - 1, so step 3 reads index 2.
                        document.RouteMaintenanceOrders.SetCurrentLine(mainLine - 1);
                        var moId = document.RouteMaintenanceOrders.U_MO;
                        if (!string.IsNullOrWhiteSpace(moId))
                        {
                            // GetByKey returning 0 means the order loaded; on any other result, or
                            // a blank order id, no rows are added and the grid stays empty.
                            if (0 == mo.GetByKey(moId))
                            {
                                udsMatListCode.ValueEx = mo.U_MaterialListCode;
                                udsMatListDesc.ValueEx = mo.U_MaterialListName;
                                udsMatListClass.ValueEx = mo.U_MaterialListClass;

                                // Each material line of the order becomes one row; no blank entry
                                // row is appended in this branch.
                                var rowCount = mo.Materials.Count;
                                for (int i = 0; i < rowCount; i++)
                                {
                                    mo.Materials.SetCurrentLine(i);
                                    routeMaterialRows.Add();
                                    var count = routeMaterialRows.Count - 1;
                                    // RowNo is 1-based, matching the add-mode branch. MainLineNo
                                    // -1 keeps the row from being written back into the step.
                                    routeMaterialDataTable.SetValue("RowNo", count, count + 1);
                                    routeMaterialDataTable.SetValue("MainLineNo", count, -1);
                                    routeMaterialDataTable.SetValue("LineNo", count, mo.Materials.U_LineNum);
                                    routeMaterialDataTable.SetValue("ItemCode", count, mo.Materials.U_ItemCode);
                                    routeMaterialDataTable.SetValue("RevCode", count, mo.Materials.U_RevisionCode);
                                    routeMaterialDataTable.SetValue("ItemName", count, mo.Materials.U_ItemName);
                                    routeMaterialDataTable.SetValue("MICode", count, mo.Materials.U_MICode);
                                    routeMaterialDataTable.SetValue("MIName", count, mo.Materials.U_MIName);
                                    routeMaterialDataTable.SetValue("SerialNo", count, mo.Materials.U_SerialNo);
                                    routeMaterialDataTable.SetValue("EQCard", count, mo.Materials.U_EquipmentCard);
                                    routeMaterialDataTable.SetValue("Quantity", count, Convert.ToDouble(mo.Materials.U_Quantity, CultureInfo.InvariantCulture));
                                    routeMaterialDataTable.SetValue("UoM", count, mo.Materials.U_UoM);
                                    routeMaterialDataTable.SetValue("WhsCode", count, mo.Materials.U_WhsCode);
                                    routeMaterialDataTable.SetValue("IssueType", count, mo.Materials.U_IssueType);
                                    routeMaterialDataTable.SetValue("Hours", count, mo.Materials.U_Hours);
                                    routeMaterialDataTable.SetValue("TotalHours", count, mo.Materials.U_TotalHours);
                                    routeMaterialDataTable.SetValue("Safety", count, mo.Materials.U_Safety == YesNoType.ntYes ? "Y" : "N");
                                }
                            }
                        }
                    }
                    // The matrix is loaded only once the table is complete, and LoadToForm follows
                    // so the document's written-back lines and any new blank line reach the form's
                    // data sources.
                    mtxRouteMaterial.LoadFromDataSourceEx(false);
                    document.LoadToForm(form);
                }
                finally
                {
                    // Each COM wrapper obtained above goes to Memory.ReleaseComObject, roughly in
                    // reverse order of acquisition; the form itself belongs to the caller and is
                    // not passed.
                    Memory.ReleaseComObject(udsRTempMO);
                    Memory.ReleaseComObject(udsMatListClass);
                    Memory.ReleaseComObject(udsMatListDesc);
                    Memory.ReleaseComObject(udsMatListCode);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(routeMaterialRows);
                    Memory.ReleaseComObject(routeMaterialDataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(mtxRouteMaterial);
                    Memory.ReleaseComObject(mtxRouteMaterialItem);
                    Memory.ReleaseComObject(formItems);
                    // Unfreezing last lets the form redraw once with the finished grid.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged; for failures inside the inner try, the finally has already
                // handed over the wrappers and unfrozen the form.
                throw;
            }
        }
    }
}
