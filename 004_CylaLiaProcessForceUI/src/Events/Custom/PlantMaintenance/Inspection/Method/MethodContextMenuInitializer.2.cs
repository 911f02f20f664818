/*
 * Decides, on each right-click in the inspection method form, whether the DeleteRow menu entry is
 * enabled and which row it would delete. It writes either the zero-based Data table row or -1 into
 * the user data source DeletedRow. The menu event handler reads that value back after the delete
 * click, so this runs first and its value must always be current.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Method
{
    [EnableEvent("DORBEFEN_InsMethod")]
    class MethodContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            var menus = form.Menu;
            var deleteRowMenu = menus.Item("DeleteRow");
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Data");
            var dataRows = dataTable.Rows;
            try
            {
                // Right-clicks outside the matrix reset the stored row to -1, so a later delete
                // cannot act on an index left from an earlier click.
                if (eventInfo.ItemUID != "DataMtx")
                {
                    deleteRowMenu.Enabled = false;
                    SetRowNo(dataSources, -1);
                    return;
                }

                // Matrix rows are 1-based: Row 0 and -1 map to no Data row, and the last row is
                // excluded. Example: with 5 Data rows, rows 1 to 4 enable the entry, while row 5
                // and any higher row do not.
                if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != dataRows.Count && eventInfo.Row - 1 < dataRows.Count)
                {
                    deleteRowMenu.Enabled = true;
                    // Row - 1 turns the matrix row into the zero-based Data table index the delete
                    // handler removes.
                    SetRowNo(dataSources, eventInfo.Row - 1);
                }
                else
                {
                    deleteRowMenu.Enabled = false;
                    SetRowNo(dataSources, -1);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(deleteRowMenu);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            return;
        }

        /// <summary>
        /// Writes rowNo as text into DeletedRow and releases the two wrappers it obtains, even if
        /// the write throws.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            var userDataSources = ds.UserDataSources;
            var udsEquipmentInfo = userDataSources.Item("DeletedRow");
            try
            {
                udsEquipmentInfo.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(udsEquipmentInfo);
                Memory.ReleaseComObject(userDataSources);
            }
        }
    }
}
