/*
 * Keeps the maintenance order form's tools grid in step with the order's RouteTools lines for
 * whichever order line the RTempMO user data source names. LoadRouteTools first flushes the grid
 * into its data table and writes those rows back into the RouteTools lines of the order line they
 * were shown for. It then refills the table with the requested line's tools and ends with a blank
 * row for entry. Outside add mode, when the requested line links to a maintenance order, the grid
 * instead shows a copy of that order's Tools. The document is read from the form and written back
 * with LoadToForm, so grid edits survive switching between lines, and every COM object taken from
 * the form is released on the way out.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.Core.DI.Tools;
using SapFactory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using SapObjectType = CylaLia.ProcessForce.API.Core.ObjectTypes;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderUITools
    {
        /// <summary>
        /// With loadFromMatrix false the flush and write-back are skipped, so whatever the grid
        /// held is dropped and the table is rebuilt from the form's document alone.
        /// </summary>
        internal static void LoadRouteTools(SAPbouiCOM.Form form, bool loadFromMatrix = true)
        {
            try
            {
                // Freezing stops the grid redrawing while it is cleared and refilled; the finally
                // below unfreezes it, including after the early return.
                form.Freeze(true);
                SAPbouiCOM.Items items = form.Items;
                // The matrix and the data table share the name CurrTools; FlushToDataSource and
                // LoadFromDataSourceEx move rows between the two.
                SAPbouiCOM.Item item = items.Item("CurrTools");
                SAPbouiCOM.Matrix oMatrix = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.DataSource oDataSource = form.DataSources;
                SAPbouiCOM.DataTables oDataTables = oDataSource.DataTables;
                SAPbouiCOM.DataTable oDataTable = oDataTables.Item("CurrTools");
                SAPbouiCOM.DataRows oRows = oDataTable.Rows;
                SAPbouiCOM.UserDataSources oUserDataSources = oDataSource.UserDataSources;
                // RTempMO holds, as text, the order line number whose tools the grid should show.
                SAPbouiCOM.UserDataSource usRTempMO = oUserDataSources.Item("RTempMO");
                try
                {
                    // Add mode, and an order line naming no order, edit the order's own RouteTools; other
                    // order lines show a read-only copy from the linked maintenance order.
                    bool adding = form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                    //------------------------------------------------
                    oRows.Clear();
                    int requestedLineNo = -1;
                    // A failed TryParse leaves the out value at 0, which would pass the check
                    // below, so the -1 has to be set again here.
                    if (string.IsNullOrEmpty(usRTempMO.ValueEx) || !int.TryParse(usRTempMO.ValueEx, out requestedLineNo))
                    {
                        requestedLineNo = -1;
                    }
                    // A negative number lands here too: the table is already empty, so loading it
                    // leaves a blank grid.
                    if (requestedLineNo < 0)
                    {
                        oMatrix.LoadFromDataSourceEx(false); // just clear
                        return;
                    }
                    //------------------------------------------------
                    if (loadFromMatrix)
                    {
                        // The table was emptied above, so after this flush it holds exactly what
                        // the grid shows now, unsaved edits included.
                        oMatrix.FlushToDataSource();
                    }
                    // Built from the form's current data so that the write-back below, followed by
                    // LoadToForm, carries grid edits into the form's data sources.
                    IMaintenanceOrder document =
                        (IMaintenanceOrder)SapFactory.CreateDocument("", SapObjectType.MaintenanceOrder);
                    document.LoadFromForm(form);

                    // An order line that names no order shows its own tools, as in add mode. The rows
                    // flushed above are written back in every mode (an order's rows carry MainLineNo -1).
                    bool ownTools = adding || !document.RouteMaintenanceOrders.Any(x => x.U_LineNum == requestedLineNo && !string.IsNullOrWhiteSpace(x.U_MO));
                    if (loadFromMatrix)
                    {
                        if (oRows.Count > 0)
                        {
                            // The first row's MainLineNo names the order line the grid was last
                            // showing. Every row this method loads for one line carries the same
                            // value: the owning order line, or -1 for a copied order.
                            int currLineNo = oDataTable.GetValue("MainLineNo", 0);
                            if (currLineNo != requestedLineNo)
                            {
                                // Only the visible grid is cleared when switching to another line;
                                // the table rows are still written back below.
                                oMatrix.Clear();
                            }
                            //---------------
                            //--------------------------

                            if (currLineNo != -1)
                            {
                                int lineToSort = document.RouteTools.Count;
                                Dictionary<int, int> l_sortLines = new Dictionary<int, int>(); //<entryOrderLineNum,documentLineNum>
                                for (int l = lineToSort - 1; l >= 0; l--)
                                {
                                    document.RouteTools.SetCurrentLine(l);
                                    if (document.RouteTools.U_MainOrderLineNo == currLineNo)
                                    {
                                        // Dictionary.Add throws if two tools of the same order
                                        // line share a U_LineNum.
                                        l_sortLines.Add(document.RouteTools.U_LineNum,l);
                                    }
                                }

                                int ocount = oRows.Count;

                                for (int ii = 0; ii < ocount; ii++)
                                {
                                    int currentLineNo = -1;
                                    int documentLineIndex = -1;

                                    // GetValue returns object, so dynamic lets the value be
                                    // compared with 0 and assigned to an int. Rows with LineNo 0
                                    // are skipped and never written back.
                                    dynamic val = oDataTable.GetValue("LineNo", ii);

                                    if (!(val == 0))
                                    {
                                        currentLineNo = val;

                                        bool hasValidLineNum = l_sortLines.TryGetValue(currentLineNo, out documentLineIndex);
                                        // A row with no matching tool is written into the last
                                        // document line, which is taken to be the spare empty
                                        // line. Add then appends a new empty line, so the next
                                        // unmatched row fills that one. Example: grid rows with
                                        // LineNo 3 and 4 on a map of {1, 2} fill the spare and
                                        // then the line added after it.
                                        if (!hasValidLineNum) documentLineIndex = document.RouteTools.Count - 1;

                                        // Every field is copied back, so an edit made in any grid
                                        // column overwrites the stored value.
                                        document.RouteTools.SetCurrentLine(documentLineIndex);
                                        //------------------
                                        document.RouteTools.U_MainOrderLineNo = currLineNo;
                                        document.RouteTools.U_ItemCode = oDataTable.GetValue("ItemCode", ii);
                                        document.RouteTools.U_RevisionCode = oDataTable.GetValue("RevCode", ii);
                                        document.RouteTools.U_ItemName = oDataTable.GetValue("ItemName", ii);
                                        document.RouteTools.U_MICode = oDataTable.GetValue("MICode", ii);
                                        document.RouteTools.U_MIName = oDataTable.GetValue("MIName", ii);
                                        document.RouteTools.U_SerialNo = oDataTable.GetValue("SerialNo", ii);
                                        document.RouteTools.U_EquipmentCard = oDataTable.GetValue("EQCard", ii);
                                        document.RouteTools.U_Description = oDataTable.GetValue("Desc", ii);
                                        document.RouteTools.U_Quantity = oDataTable.GetValue("Quantity", ii);
                                        document.RouteTools.U_UoM = oDataTable.GetValue("UoM", ii);
                                        document.RouteTools.U_WhsCode = oDataTable.GetValue("WhsCode", ii);
                                        document.RouteTools.U_IssueType = oDataTable.GetValue("IssueType", ii);
                                        document.RouteTools.U_Hours = oDataTable.GetValue("Hours", ii);
                                        document.RouteTools.U_TotalHours = oDataTable.GetValue("TotalHours", ii);
                                        document.RouteTools.U_MO = oDataTable.GetValue("MO", ii);

                                        // The duration column holds text and is parsed back by the
                                        // MaintenanceOrderTools helper; for Safety, any value
                                        // other than "Y" is stored as NO.
                                        document.RouteTools.U_Duration = MaintenanceOrderTools.ConvertStringAsTimeSpan(oDataTable.GetValue("MODuration", ii));
                                        document.RouteTools.U_Safety = (oDataTable.GetValue("Safety", ii) == "Y") ? YesNoType.YES : YesNoType.NO;
                                        //------------------
                                        if (!hasValidLineNum) document.RouteTools.Add();
                                    }
                                }
                            }
                            //-----------
                            oRows.Clear();
                        }
                    }
                    // Lists every RouteTools line whose U_MainOrderLineNo equals the requested
                    // line, including lines just written back from the grid.
                    if (ownTools)
                    {
                        int noOfRoutes = document.RouteTools.Count;
                        for (int ii = 0; ii < noOfRoutes; ii++)
                        {
                            document.RouteTools.SetCurrentLine(ii);
                            if (document.RouteTools.U_MainOrderLineNo == requestedLineNo)
                            {
                                oRows.Add();
                                int currRow = oRows.Count - 1;
                                // RowNo is the 1-based position of the row in the grid.
                                oDataTable.SetValue("RowNo", currRow, currRow + 1);
                                oDataTable.SetValue("LineNo", currRow, document.RouteTools.U_LineNum);
                                oDataTable.SetValue("MainLineNo", currRow, document.RouteTools.U_MainOrderLineNo);
                                oDataTable.SetValue("ItemCode", currRow, document.RouteTools.U_ItemCode);
                                oDataTable.SetValue("RevCode", currRow, document.RouteTools.U_RevisionCode);
                                oDataTable.SetValue("ItemName", currRow, document.RouteTools.U_ItemName);
                                oDataTable.SetValue("MICode", currRow, document.RouteTools.U_MICode);
                                oDataTable.SetValue("MIName", currRow, document.RouteTools.U_MIName);
                                oDataTable.SetValue("SerialNo", currRow, document.RouteTools.U_SerialNo);
                                oDataTable.SetValue("EQCard", currRow, document.RouteTools.U_EquipmentCard);
                                oDataTable.SetValue("Desc", currRow, document.RouteTools.U_Description);
                                // Quantity is converted with the invariant culture, so the value
                                // does not depend on the machine's decimal separator.
                                oDataTable.SetValue("Quantity", currRow, Convert.ToDouble(document.RouteTools.U_Quantity,
                                                            CultureInfo.InvariantCulture));
                                oDataTable.SetValue("UoM", currRow, document.RouteTools.U_UoM);
                                oDataTable.SetValue("WhsCode", currRow, document.RouteTools.U_WhsCode);
                                oDataTable.SetValue("IssueType", currRow, document.RouteTools.U_IssueType);
                                oDataTable.SetValue("Hours", currRow, document.RouteTools.U_Hours);
                                oDataTable.SetValue("TotalHours", currRow, document.RouteTools.U_TotalHours);
                                oDataTable.SetValue("MO", currRow, document.RouteTools.U_MO);
                                oDataTable.SetValue("MODuration", currRow, MaintenanceOrderTools.ConvertTimeSpanAsString(document.RouteTools.U_Duration));
                                oDataTable.SetValue("Safety", currRow, (document.RouteTools.U_Safety == YesNoType.YES) ? "Y" : "N");
                            }
                        }
                        document.RouteTools.SetCurrentLine(document.RouteTools.Count - 1); //for an extra empty row.
                        string itemCode = "";
                        // A blank row is added only when the grid is empty or its last row has an
                        // item code. Example: three filled tools give three rows plus one blank
                        // fourth row, and a list that already ends in a blank row gets no second
                        // one.
                        if (oRows.Count > 0)
                        {
                            itemCode = oDataTable.GetValue("ItemCode", oRows.Count - 1);
                        }
                        if (oRows.Count == 0 || !string.IsNullOrEmpty(itemCode))
                        {
                            // The last document line is taken as the spare empty line (one is added
                            // after a found order's lines); its grid row shows the requested order line,
                            // which the line takes when filled in the grid (so no blank line is saved).
                            document.RouteTools.SetCurrentLine(document.RouteTools.Count - 1); //for an extra empty row.
                            // If the last document line already holds data, it cannot serve as the
                            // spare, so a new empty line is appended first.
                            if (document.RouteTools.IsRowFilled()) document.RouteTools.Add();
                            oRows.Add();
                            int currRow = oRows.Count - 1;
                            oDataTable.SetValue("LineNo", currRow, document.RouteTools.U_LineNum);
                            oDataTable.SetValue("MainLineNo", currRow, requestedLineNo);
                        }
                    }
                    else
                    {
                        //-----------------
                        IMaintenanceOrder aux = (IMaintenanceOrder)SapFactory.CreateDocument("", SapObjectType.MaintenanceOrder);
                        document.RouteMaintenanceOrders.SetCurrentLine(requestedLineNo - 1);

                        string docEntry = document.RouteMaintenanceOrders.U_MO;
                        if (!string.IsNullOrWhiteSpace(docEntry))
                        {
                            // GetByKey returns 0 on success; any other result leaves the grid
                            // empty.
                            if (aux.GetByKey(docEntry) == 0)
                            {
                                // Copies every Tools line of the linked order, with no spare blank
                                // row, unlike the branch above.
                                int loop = aux.Tools.Count;
                                for (int ii = 0; ii < loop; ii++)
                                {
                                    aux.Tools.SetCurrentLine(ii);
                                    oRows.Add();
                                    int currRow = oRows.Count - 1;
                                    oDataTable.SetValue("RowNo", currRow, currRow + 1);
                                    // MainLineNo -1 keeps the row from being written back into the order line.
                                    oDataTable.SetValue("MainLineNo", currRow, -1);
                                    oDataTable.SetValue("LineNo", currRow, aux.Tools.U_LineNum);
                                    oDataTable.SetValue("ItemCode", currRow, aux.Tools.U_ItemCode);
                                    oDataTable.SetValue("RevCode", currRow, aux.Tools.U_RevisionCode);
                                    oDataTable.SetValue("ItemName", currRow, aux.Tools.U_ItemName);
                                    oDataTable.SetValue("MICode", currRow, aux.Tools.U_MICode);
                                    oDataTable.SetValue("MIName", currRow, aux.Tools.U_MIName);
                                    oDataTable.SetValue("SerialNo", currRow, aux.Tools.U_SerialNo);
                                    oDataTable.SetValue("EQCard", currRow, aux.Tools.U_EquipmentCard);
                                    oDataTable.SetValue("Desc", currRow, aux.Tools.U_Description);
                                    oDataTable.SetValue("Quantity", currRow, Convert.ToDouble(aux.Tools.U_Quantity,
                                                                CultureInfo.InvariantCulture));
                                    oDataTable.SetValue("UoM", currRow, aux.Tools.U_UoM);
                                    oDataTable.SetValue("WhsCode", currRow, aux.Tools.U_WhsCode);
                                    oDataTable.SetValue("IssueType", currRow, aux.Tools.U_IssueType);
                                    oDataTable.SetValue("Hours", currRow, aux.Tools.U_Hours);
                                    oDataTable.SetValue("TotalHours", currRow, aux.Tools.U_TotalHours);
                                    oDataTable.SetValue("MO", currRow, aux.Tools.U_MO);
                                    oDataTable.SetValue("MODuration", currRow, MaintenanceOrderTools.ConvertTimeSpanAsString(aux.Tools.U_Duration));
                                    oDataTable.SetValue("Safety", currRow, (aux.Tools.U_Safety == YesNoType.YES) ? "Y" : "N");
                                }
                            }
                        }
                    }
                    //-----------
                    oMatrix.LoadFromDataSourceEx(false);
                    // Writes the document back after the grid has been reloaded, so the RouteTools
                    // lines updated from the flushed rows reach the form.
                    document.LoadToForm(form);
                }
                finally
                {
                    // Releases the COM objects taken from the form; the form itself belongs to the
                    // caller and is not released.
                    Memory.ReleaseComObject(usRTempMO);
                    Memory.ReleaseComObject(oUserDataSources);
                    Memory.ReleaseComObject(oRows);
                    Memory.ReleaseComObject(oDataTable);
                    Memory.ReleaseComObject(oDataTables);
                    Memory.ReleaseComObject(oDataSource);
                    Memory.ReleaseComObject(oMatrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace; the finally has
                // already released the COM objects and unfrozen the form.
                throw;
            }
        }
    }
}
