/*
 * Handles right-clicks on the "DORBEFEN_Category" form. Before the context menu appears, it
 * enables the "DeleteRow" menu only for a "DataMtx" row that is not the last row of the "Data"
 * table. It also stores that row's zero-based index, or -1, in the "DeletedRow" user data source.
 * Each COM object it fetches is released in a finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Category
{
    [EnableEvent("DORBEFEN_Category")]
    class CategoryContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = null;
            Menus menus = null;
            MenuItem mnuItem = null;
            DataSource dataSource = null;
            DataTables dataTables = null;
            DataTable dataTable = null;
            DataRows dataRows = null;

            form = eventInfo.CurrentForm;
            menus = form.Menu;
            mnuItem = menus.Item("DeleteRow");
            dataSource = form.DataSources;
            dataTables = dataSource.DataTables;
            dataTable = dataTables.Item("Data");
            dataRows = dataTable.Rows;

            try
            {
                // Subtracting one turns the clicked matrix row into a zero-based table index, so
                // row 1 becomes 0.
                var mtxRowNo = eventInfo.Row - 1;
                // The last table row is excluded: with 5 rows, indices 0 to 3 enable the menu, and
                // clicking row 5 (index 4) disables it.
                var enabled = eventInfo.ItemUID == "DataMtx" && (mtxRowNo >= 0 && mtxRowNo < (dataRows.Count - 1));
                mnuItem.Enabled = enabled;
                SetRowNo(dataSource, enabled ? mtxRowNo : -1);
            }
            finally
            {
                // The objects are released in the reverse order of how they were obtained.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(mnuItem);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(form);
            }          
        }

        private void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources userDataSources = ds.UserDataSources;
            UserDataSource deletedRowDS = userDataSources.Item("DeletedRow");
            try
            {
                // ValueEx takes text, so the index is stored as a string such as "3" or "-1".
                deletedRowDS.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(deletedRowDS);
                Memory.ReleaseComObject(userDataSources);
            }
        }

        /// <summary>
        /// Nothing happens after the menu is shown.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
