/*
 * Handles the "DeleteRow" context menu after it runs. It takes the row index saved in the
 * "DeletedRow" user data source and removes that row from the "Data" table. It appends the removed
 * row's OrgCode to the "Delete" table, reloads the "DataMtx" matrix and puts the form into update
 * mode. All of this happens while the form is frozen, and the COM objects it uses are released in
 * a finally block.
 */
using System;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Condition
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InsCond")]
    class ConditionContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only the "DeleteRow" menu UID is handled; any other menu click returns without
            // touching the form.
            if (menuEvent.MenuUID == "DeleteRow")
            {
                #region Objects Init
                var form = menuEvent.CurrentForm;
                var formDataSource = form.DataSources;
                var dataTables = formDataSource.DataTables;
                var dataTable = dataTables.Item("Data");
                var rows = dataTable.Rows;
                var dataTableCheck = dataTables.Item("Delete");
                var checkDatatTableRows = dataTableCheck.Rows;
                var userDataSources = formDataSource.UserDataSources;
                var userDataSource = userDataSources.Item("DeletedRow");
                var items = form.Items;
                var item = items.Item("DataMtx");
                var matrix = item.Specific as SAPbouiCOM.Matrix;
                var commonSettings = matrix.CommonSetting;
                #endregion

                try
                {
                    form.Freeze(true);
                    // Pushes cell edits from the matrix into the "Data" table first, so the reload
                    // further down shows those edits instead of losing them.
                    matrix.FlushToDataSource();
                    string strNr = userDataSource.ValueEx;
                    // An empty value or "-1" means no row is marked, so nothing is removed and
                    // only the finally block runs.
                    if (!String.IsNullOrEmpty(strNr) && strNr != "-1")
                    {
                        int rowIndex = Convert.ToInt32(strNr);
                        // OrgCode is read before Remove, because afterwards the same index points
                        // at the following row.
                        var orgCodeValue = dataTable.GetValue("OrgCode", rowIndex).ToString();
                        rows.Remove(rowIndex);
                        checkDatatTableRows.Add(1);
                        // The new row is the last one; with two rows already in "Delete", Add
                        // makes three and the code goes into index 2.
                        int newRowIndex = checkDatatTableRows.Count - 1;
                        dataTableCheck.SetValue("Code", newRowIndex, orgCodeValue);
                        matrix.LoadFromDataSourceEx(false);
                        // Uses the row count after removal, so deleting one of five rows makes
                        // cell (4, 1) editable.
                        commonSettings.SetCellEditable(rows.Count, 1, true);
                        // Moving from OK to update mode marks the form as changed; other modes are
                        // left as they are.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                    // COM objects are released in exactly the reverse order in which they were
                    // obtained, ending with the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commonSettings);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkDatatTableRows);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTableCheck);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
