/*
 * Runs before the context menu opens on the Category form and enables "DeleteRow" only when a data
 * row of "DataMtx" other than the last was clicked. It stores that row's 0-based index, or -1, in
 * the "DeletedRow" user data source, where CategoryContextMenuEventHandler reads it when the menu
 * item is chosen.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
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
            Form activeForm = eventInfo.CurrentForm;
            Menus menus = activeForm.Menu;
            MenuItem menuDelete = menus.Item("DeleteRow");
            DataSource dataSource = activeForm.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dtData = dataTables.Item("Data");
            DataRows rowsData = dtData.Rows;
            try
            {
                // The matrix row is 1-based and the data table index is 0-based, so a click on
                // matrix row 3 gives index 2.
                int rowNo = eventInfo.Row - 1;
                // The last row of "Data" is excluded; with 5 rows, only indices 0 to 3 qualify.
                // Clicks on other items, or on a row below 1, give false.
                bool enableDeleteOption = eventInfo.ItemUID == "DataMtx" && rowNo >= 0 && rowNo < (rowsData.Count - 1);
                menuDelete.Enabled = enableDeleteOption;
                // Storing -1 when disabled prevents a stale index from an earlier right-click
                // being used for deletion.
                SetRowNo(dataSource, enableDeleteOption ? rowNo : -1);
            }
            finally
            {
                Memory.ReleaseComObject(rowsData);
                Memory.ReleaseComObject(dtData);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(menuDelete);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(activeForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Writes the index as text into "DeletedRow" and releases the two wrappers it obtains
        /// itself; the caller keeps ownership of ds.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources userDataSources = ds.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("DeletedRow");
            try
            {
                userDataSource.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
            }
        }
    }
}
