/*
 * Carries out the row delete chosen from the context menu of the inspection method form. During
 * the right-click, the initializer stores a zero-based row index in the user data source
 * DeletedRow. After the DeleteRow menu click, this handler reads that index back, removes the row
 * from the Data table and records the row's OrgCode in the Delete table. It then moves the form
 * from OK to update mode, and only in update mode does the item handler run its delete-then-save
 * path.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Method
{
    [EnableEvent("DORBEFEN_InsMethod")]
    class MethodContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // A stored value that is empty or -1 means no deletable row was picked. The early
            // return below still runs the finally block, so the form is unfrozen and the wrappers
            // released.
            if (menuEvent.MenuUID == "DeleteRow")
            {
                var form = menuEvent.CurrentForm;
                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var dataTable = dataTables.Item("Data");
                var dataRows = dataTable.Rows;
                var deleteTable = dataTables.Item("Delete");
                var deleteRows = deleteTable.Rows;
                var userDataSources = dataSources.UserDataSources;
                var userDataSource = userDataSources.Item("DeletedRow");
                var items = form.Items;
                var item = items.Item("DataMtx");
                var matrix = item.Specific as Matrix;
                var commonSettings = matrix.CommonSetting;
                try
                {
                    form.Freeze(true);
                    // Flushing first keeps unsaved cell edits in the Data table, because
                    // LoadFromDataSourceEx below overwrites the matrix from that table.
                    matrix.FlushToDataSource();
                    string accountData;
                    accountData = userDataSource.ValueEx;
                    if (string.IsNullOrEmpty(accountData) || accountData == "-1")
                    {
                        return;
                    }

                    // Example: a right-click on matrix row 3 stored 2, so Data row 2 is removed,
                    // which is the row shown as matrix row 3.
                    var row = Convert.ToInt32(accountData);
                    // OrgCode is read before the removal, because afterwards this index points at
                    // the following row.
                    var methodCode = dataTable.GetValue("OrgCode", row).ToString();
                    dataRows.Remove(row);

                    deleteRows.Add();
                    // Count - 1 is the index of the row just added, so each delete appends one
                    // code.
                    deleteTable.SetValue("Code", deleteRows.Count - 1, methodCode);

                    matrix.LoadFromDataSourceEx();
                    // After the removal, dataRows.Count equals the 1-based number of the last
                    // matrix row, so column 1 of that row is made editable.
                    commonSettings.SetCellEditable(dataRows.Count, 1, true);
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);

                    // The COM wrappers are released in the reverse order from which they were
                    // obtained, the form last.
                    Memory.ReleaseComObject(commonSettings);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(deleteRows);
                    Memory.ReleaseComObject(deleteTable);
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
