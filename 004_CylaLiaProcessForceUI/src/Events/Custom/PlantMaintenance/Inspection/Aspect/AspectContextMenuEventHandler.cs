/*
 * After a "DeleteRow" menu click, removes the row picked in the "DeletedRow" user data source from
 * the "Data" table, records its OrgCode in a new row of the "Delete" table, and reloads the
 * "DataMtx" matrix. An empty or "-1" index leaves the tables untouched. The form is frozen during
 * the change, and each COM object fetched is passed to Memory.ReleaseComObject in the finally
 * block, even on the early return.
 */
using CylaLia.Core.DI.Tools;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Aspect
{
    [EnableEvent("DORBEFEN_InsAspect")]
    class AspectContextMenuEventHandler : ApplicationContextMenuEvent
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
                var dataTableData = dataTables.Item("Data");
                var dataRowsData = dataTableData.Rows;
                var dataTableDelete = dataTables.Item("Delete");
                var dataRowsDelete = dataTableDelete.Rows;
                var userDataSources = dataSources.UserDataSources;
                var rowIndexUserDataSource = userDataSources.Item("DeletedRow");
                var items = form.Items;
                var item = items.Item("DataMtx");
                var matrix = item.Specific as Matrix; ;
                var setting = matrix.CommonSetting;
                try
                {
                    form.Freeze(true);
                    // Copies pending matrix edits into the data table first, so the reload below
                    // does not discard them.
                    matrix.FlushToDataSource();
                    var rowIndexString = rowIndexUserDataSource.ValueEx;
                    // Returning here still runs the finally block, so the form is unfrozen.
                    if (String.IsNullOrEmpty(rowIndexString) || rowIndexString == "-1")
                        return;
                    var rowIndex = Convert.ToInt32(rowIndexString);
                    // The code is read before the row is removed, because afterwards the index
                    // points at a different row or none.
                    var currentCode = dataTableData.GetValue("OrgCode", rowIndex).ToString();
                    dataRowsData.Remove(rowIndex);
                    dataRowsDelete.Add();
                    // The added row is the last one, e.g. an empty Delete table gets index 0.
                    dataTableDelete.SetValue("Code", dataRowsDelete.Count - 1, currentCode);
                    matrix.LoadFromDataSourceEx(false);
                    // With five rows before deletion, Count is now 4, so column 1 of row 4 is made
                    // editable.
                    setting.SetCellEditable(dataRowsData.Count, 1, true);
                    // Switching to update mode marks the form as changed so the deletion can be
                    // saved.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(setting);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(rowIndexUserDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataRowsDelete);
                    Memory.ReleaseComObject(dataTableDelete);
                    Memory.ReleaseComObject(dataRowsData);
                    Memory.ReleaseComObject(dataTableData);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }


            }
        }
    }
}
