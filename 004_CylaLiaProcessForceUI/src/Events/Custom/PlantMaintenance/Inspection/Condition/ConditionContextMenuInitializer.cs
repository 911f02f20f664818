/*
 * Decides whether the DeleteRow menu is enabled on right-click in forms enabled by the attribute,
 * allowing it only for a data row of the DataMtx matrix. It stores that row's zero-based index, or
 * -1 when no row qualifies, in the DeletedRow user data source. COM objects are released in
 * finally blocks in reverse order of acquisition.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Condition
{
    [EnableEvent("DORBEFEN_InsCond")]
    class ConditionContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            var menus = form.Menu;
            var deleteRow = menus.Item("DeleteRow");
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Data");
            var dataRows = dataTable.Rows;

            try
            {
                if (eventInfo.ItemUID != "DataMtx")
                {
                    deleteRow.Enabled = false;
                    // -1 marks that no row is chosen for deletion.
                    SetRowNo(dataSources, -1);
                    return;
                }

                var row = eventInfo.Row;
                // Matrix row 0 and -1 are not data rows, and a row number at or beyond the table's
                // count is rejected; with 3 table rows, only rows 1 and 2 pass.
                if (eventInfo.Row == -1 || eventInfo.Row == 0 || eventInfo.Row == dataRows.Count || eventInfo.Row - 1 >= dataRows.Count)
                {
                    deleteRow.Enabled = false;
                    SetRowNo(dataSources, -1);
                    return;
                }

                deleteRow.Enabled = true;
                // Converts the one-based matrix row to a zero-based table index, so row 2 stores
                // "1".
                SetRowNo(dataSources, eventInfo.Row - 1);
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(deleteRow);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

        /// <summary>
        /// Writes rowNo as text through ValueEx and releases both COM objects even if the write
        /// throws.
        /// </summary>
        private void SetRowNo(SAPbouiCOM.DataSource ds,int rowNo)
        {
            var userDataSources = ds.UserDataSources;
            var f = userDataSources.Item("DeletedRow");
            try
            {
                f.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(f);
                Memory.ReleaseComObject(userDataSources);
            }
        }
    }
}
