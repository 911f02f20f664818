/*
 * Handles the "DeleteRow" menu click after the base handler runs. It takes the row index stored in
 * the "DeletedRow" user data source and removes that row from the "Data" table. The row's OrgCode
 * is appended to the "Delete" table, the "DataMtx" matrix is reloaded, and the form moves from OK
 * to update mode. Every COM object fetched along the way is released in a finally block.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Method
{
    [EnableEvent("DORBEFEN_InsMethod")]
    class MethodContextMenuEventHandler : ApplicationContextMenuEvent
    {
        #region OnBefore

        /// <summary>
        /// Adds nothing to the base behaviour before the click, so all deletion work happens after
        /// the click.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }
        #endregion

        #region OnAfter

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            // Any menu UID other than "DeleteRow" falls through to the default branch and does
            // nothing beyond the base handler.
            switch (menuEvent.MenuUID)
            {
                //DELETE ROW
                case "DeleteRow":
                    {
                        var form = menuEvent.CurrentForm;
                        var dataSources = form.DataSources;
                        var dataTables = dataSources.DataTables;
                        var data = dataTables.Item("Data");
                        DataRows dataRows = data.Rows;
                        var deleteTable = dataTables.Item("Delete");
                        var deleteDataRows = deleteTable.Rows;
                        var userDataSources = dataSources.UserDataSources;
                        var deletedRow = userDataSources.Item("DeletedRow");
                        var items = form.Items;
                        var dataMtx = items.Item("DataMtx");
                        var dataMatrix = dataMtx.Specific as Matrix;
                        var commonSettings = dataMatrix.CommonSetting;

                        try
                        {
                            form.Freeze(true);
                            // Copies pending cell edits from the matrix into the "Data" table
                            // first. Otherwise the reload further down would overwrite those edits
                            // with stale table values.
                            dataMatrix.FlushToDataSource();

                            // An empty value or "-1" means no row index was recorded. The break
                            // leaves the switch, but the finally block still unfreezes the form
                            // and releases the objects.
                            var deletedRowValue = deletedRow.ValueEx;

                            // if no row was deleted - skip the code below
                            if (string.IsNullOrEmpty(deletedRowValue) || deletedRowValue == "-1")
                                break;

                            // A non-numeric value throws here, and the finally block still runs.
                            int deletedRowIndex = Convert.ToInt32(deletedRowValue);

                            // keep the original code of the deleted row (later used for updating rows)
                            var deletedTask = data.GetValue("OrgCode", deletedRowIndex).ToString();

                            // remove the row
                            dataRows.Remove(deletedRowIndex);

                            // add empty row
                            deleteDataRows.Add();
                            // After Add, Count - 1 is the index of the new row. For example, with
                            // 2 existing rows Count becomes 3, so the code is written to index 2.
                            deleteTable.SetValue("Code", deleteDataRows.Count - 1, deletedTask);

                            // load changes
                            dataMatrix.LoadFromDataSourceEx(false);

                            // set pencil for new row
                            commonSettings.SetCellEditable(dataRows.Count, 1, true);

                            // OK mode means no pending changes, so the form is switched to update
                            // mode to mark the deletion as unsaved. Other modes are left as they
                            // are.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            // Objects are released roughly in the reverse order they were fetched,
                            // from the innermost matrix settings out to the form itself.
                            Core.DI.Tools.Memory.ReleaseComObject(commonSettings);
                            Core.DI.Tools.Memory.ReleaseComObject(dataMatrix);
                            Core.DI.Tools.Memory.ReleaseComObject(dataMtx);
                            Core.DI.Tools.Memory.ReleaseComObject(items);
                            Core.DI.Tools.Memory.ReleaseComObject(deletedRow);
                            Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            Core.DI.Tools.Memory.ReleaseComObject(deleteDataRows);
                            Core.DI.Tools.Memory.ReleaseComObject(deleteTable);
                            Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                            Core.DI.Tools.Memory.ReleaseComObject(data);
                            Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                            Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion
    }
}
