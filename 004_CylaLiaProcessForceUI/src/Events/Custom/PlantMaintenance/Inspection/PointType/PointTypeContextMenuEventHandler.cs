/*
 * After the "DeleteRow" menu command on this form, moves one matrix row out of the "Data" table
 * into the "Delete" table. The row index comes from the "DeletedRow" user data source. The removed
 * row's OrgCode is appended to "Delete", the matrix is reloaded, and an OK-mode form switches to
 * update mode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.PointType
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Exceptions;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_InsPntType")]
    internal class PointTypeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DeleteRow")
            {
                var form = menuEvent.CurrentForm;

                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var dataTable = dataTables.Item("Data");
                var rows = dataTable.Rows;
                var deleteTable = dataTables.Item("Delete");
                var delRows = deleteTable.Rows;
                var userDataSources = dataSources.UserDataSources;
                var userDataSource = userDataSources.Item("DeletedRow");

                var items = form.Items;
                var item = items.Item("DataMtx");
                var matrix = item.Specific as Matrix;
                var commonSetting = matrix.CommonSetting;

                try
                {
                    form.Freeze(true);

                    // Flushing first copies pending matrix edits into "Data", so the reload below
                    // does not discard them.
                    matrix.FlushToDataSource();
                    var val = userDataSource.ValueEx;

                    // Empty or "-1" means no row to delete; returning here still runs the finally
                    // block.
                    if (string.IsNullOrEmpty(val) || val == "-1") return;

                    var row = Convert.ToInt32(val);

                    var orgCode = dataTable.GetValue("OrgCode", row).ToString();

                    rows.Remove(row);
                    delRows.Add();
                    // Writes to the row just added: if the table held 2 rows, Add makes 3 and the
                    // code goes to index 2.
                    deleteTable.SetValue("Code", delRows.Count - 1, orgCode);

                    matrix.LoadFromDataSourceEx();
                    // rows.Count is read after the removal, so deleting one of 6 rows makes the
                    // cell at row 5, column 1 editable.
                    commonSetting.SetCellEditable(rows.Count, 1, true);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        // Update mode marks the form as changed so the removal can be saved.
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    // Unfreezing in finally keeps the form redrawing after an early return or
                    // exception.
                    form.Freeze(false);

                    Memory.ReleaseComObject(commonSetting);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(delRows);
                    Memory.ReleaseComObject(deleteTable);
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
