/*
 * Keeps a bill-of-materials technology form in step when the user changes row in the routing grid
 * or the operation grid. A routing change clears the stored operation selection in the OprGrdSR
 * user data source. It then passes the old and new routing rows to SaveCopyRoutingOperations and
 * re-enters SelectionChanged for OprGrd. An operation change first writes the resource rows shown
 * for the previous operation back into the @DORBEFEN_BOM16 DB data source. It then reloads the
 * resource data table with only the newly selected operation's rows and fills their derived
 * columns.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.Core;
using SAPbobsCOM;
using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Menus;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Events.SystemEventArguments;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Menus.AP;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Items;
using System.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Dispatches on the grid's item UID; in the OprGrd branch, selectedRow and oldValue arrive
        /// as grid row indices and are translated to data table indices before use.
        /// </summary>
        [extreeme()]
        public static void SelectionChanged(int selectedRow, int oldValue, string ItemUID, string formuid)
        {
                SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.Item(formuid);

                switch (ItemUID)
                {
                    case "Routings":
                        {
                            SAPbouiCOM.UserDataSource udsOperation = frm.DataSources.UserDataSources.Item("OprGrdSR");
                            int current = -1;
                            if (!string.IsNullOrEmpty(udsOperation.Value))
                                current = Convert.ToInt32(udsOperation.Value);
                            // Forgets any remembered operation row, so a newly chosen routing
                            // starts without an operation selection.
                            udsOperation.Value = "-1";
                            current = -1;
                            SaveCopyRoutingOperations(selectedRow, oldValue, frm);
                            // Passing -1 with oldValue 1 makes the OprGrd branch save the current
                            // resource rows, because oldValue is not -1. It then falls back to the
                            // first operation row if the grid has any.
                            SelectionChanged(current, 1, "OprGrd", formuid);
                            break;
                        }
                    case "OprGrd":
                        {

                            SAPbouiCOM.DataTable OperationDataTable = frm.DataSources.DataTables.Item("OprGrdDT");
                            SAPbouiCOM.DBDataSource ResourceDBDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                            SAPbouiCOM.DataTable ResourceDataTable = frm.DataSources.DataTables.Item("OprRscGrdDT");
                            Grid grd = (Grid)frm.Items.Item(ItemUID).Specific;
                            // A value of -1 means no row is chosen; when rows exist, the first
                            // row's resources are loaded instead.
                            if (selectedRow == -1 && grd.Rows.Count > 0)
                                selectedRow = 0;
                            if (selectedRow > 0 && grd.Rows.Count > 0)
                            {
                                try
                                {
                                    // Grid order can differ from data table order, so the grid
                                    // index is mapped; a failed mapping leaves oldValue as it was,
                                    // and row 0 is never mapped.
                                    oldValue = grd.GetDataTableRowIndex(oldValue);

                                }
                                catch
                                {
                                }
                            }
                            if (selectedRow > 0 && grd.Rows.Count > 0)
                            {
                                try
                                {
                                    selectedRow = grd.GetDataTableRowIndex(selectedRow);

                                }
                                catch (Exception)
                                {
                                    // If mapping fails, the first data table row is used.
                                    selectedRow = 0;
                                }
                            }
                            if (oldValue != -1)
                            {
                                var lstColsToSave = new List<string> { "U_RtgCode", "U_OprCode", "U_RscCode", "U_RtgOprCode", "U_RtgOprRscCode" };
                                // Saves the resource rows of the previously shown operation into
                                // the DB data source, using the five listed columns, before the
                                // data table is cleared below.
                                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(ResourceDataTable, ResourceDBDataSource, lstColsToSave, string.Empty);
                            }
                            ResourceDataTable.Rows.Clear();
                            // Only resources matching the selected row's routing code, operation
                            // code and routing-operation code are copied in, so the resource grid
                            // shows one operation at a time.
                            if (selectedRow != -1 && OperationDataTable.Rows.Count != 0)
                            {
                                Dictionary<string, string> conditions = new Dictionary<string, string>();
                                string rtgCode = OperationDataTable.GetValue("U_RtgCode", selectedRow).ToString().Trim();
                                int oprPf = OperationDataTable.GetValue("U_RtgOprCode", selectedRow);
                                conditions.Add("U_RtgCode", rtgCode);
                                conditions.Add("U_OprCode", OperationDataTable.GetValue("U_OprCode", selectedRow).ToString().Trim());
                                conditions.Add("U_RtgOprCode", oprPf.ToString().Trim());
                                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(ResourceDataTable, ResourceDBDataSource, conditions, null);

                                // Parallel.Invoke returns only after all three actions finish, so
                                // the IssueType column is made editable afterwards.
                                Parallel.Invoke(
                                    () => DataTableDbDataSourceTools.FillDynamicValuesForDataTable(ResourceDataTable, "U_RscCode", "RresourceName", GetResourceName),
                                    () => SetMachineCodeEditable(frm.Items.Item("OprRscGrd").Specific as Grid),
                                    () =>
                                    {
                                        // OCR codes are filled only when the company setting
                                        // MDStyle in OADM is U.
                                        var mdStyle = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADM", "MDStyle");
                                        if (!string.IsNullOrEmpty(mdStyle) && mdStyle == "U")
                                            FillOcrCodesUnified(ResourceDataTable);
                                    }
                                );
                                (frm.Items.Item("OprRscGrd").Specific as SAPbouiCOM.Grid).Columns.Item("U_IssueType").Editable = true;
                            }
                            // Highlights the chosen operation row; the defaulted first row (0) is
                            // not added to the selection.
                            if (selectedRow != -1 && selectedRow != 0)
                                grd.Rows.SelectedRows.Add(selectedRow);
                            break;
                        }
                }

        }
    }
}
