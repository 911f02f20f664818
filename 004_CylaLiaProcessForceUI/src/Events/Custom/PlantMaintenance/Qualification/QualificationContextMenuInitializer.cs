/*
 * Before the context menu opens on the form type named in the attribute, this enables the
 * "DeleteRow" menu only for a right-click on an allowed row of matrix "DataMtx". It also writes
 * the chosen row's zero-based index, or -1, into the user data source "DeletedRow". Each COM
 * object fetched is released in finally blocks.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Qualification
{
    [EnableEvent("DORBEFEN_Qualifctn")]
    class QualificationContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            Menus menus = form.Menu;
            MenuItem menuItem = menus.Item("DeleteRow");

            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows dataRows = dataTable.Rows;
            try
            {
                // A click anywhere outside the matrix disables deletion and resets the stored row
                // to -1.
                if (eventInfo.ItemUID != "DataMtx")
                {
                    menuItem.Enabled = false;
                    SetRowNo(dataSources, -1);
                    return;
                }

                // The matrix row is one-based, so row r maps to table index r - 1. The check
                // excludes row 0 and the row equal to the table's row count. For example, with 5
                // table rows, rows 1 to 4 enable deletion and store indexes 0 to 3, while row 5
                // does not.
                if (eventInfo.Row != -1
                    && eventInfo.Row != 0
                    && eventInfo.Row != dataRows.Count
                    && eventInfo.Row - 1 < dataRows.Count)
                {
                    menuItem.Enabled = true;
                    SetRowNo(dataSources, eventInfo.Row - 1);
                    return;
                }

                menuItem.Enabled = false;
                SetRowNo(dataSources, -1);
            }
            finally
            {
                // Released in reverse order of acquisition, from the innermost object out to the
                // form.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(menuItem);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(form);
            }
        }

        private void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources uds = ds.UserDataSources;
            UserDataSource usd = uds.Item("DeletedRow");
            try
            {
                // The row is stored as text, with -1 meaning no deletable row.
                usd.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(usd);
                Memory.ReleaseComObject(uds);
            }
        }

        /// <summary>
        /// Nothing is done after the menu is shown.
        /// </summary>
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
