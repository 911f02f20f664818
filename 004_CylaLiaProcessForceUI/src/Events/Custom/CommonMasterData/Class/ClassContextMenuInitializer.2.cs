/*
 * Handles right-clicks on the DORBEFEN_Class form. It enables the DeleteRow menu item only when
 * the click lands on a DataMtx row that exists in the "Data" table and is not its last row. It
 * also stores that zero-based row index, or -1 when disabled, in the "DeletedRow" user data
 * source. Every COM object fetched is released in the finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Class
{
    [EnableEvent("DORBEFEN_Class")]
    internal class ClassContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;

            var menu = form.Menu;
            var item = menu.Item("DeleteRow");

            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;

            try
            {
                // The incoming row is shifted down by one before it is compared with table
                // indexes; for example, Row 3 becomes index 2.
                int row = eventInfo.Row - 1;

                // The last table row is excluded. With 3 rows, index 2 fails 2 < 2, so the menu
                // item is disabled.
                bool enabled = eventInfo.ItemUID == "DataMtx" && row >= 0 && row < rows.Count - 1;

                item.Enabled = enabled;

                // Writing -1 when disabled replaces any index left by an earlier right-click.
                SetRowNo(dataSources, enabled ? row : -1);
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(menu);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Writes rowNo as text into the "DeletedRow" user data source, then releases both COM
        /// objects.
        /// </summary>
        private void SetRowNo(SAPbouiCOM.DataSource ds, int rowNo)
        {
            var userDataSources = ds.UserDataSources;
            var ds1 = userDataSources.Item("DeletedRow");
            try
            {
                ds1.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(ds1);
                Memory.ReleaseComObject(userDataSources);
            }
        }
    }
}
