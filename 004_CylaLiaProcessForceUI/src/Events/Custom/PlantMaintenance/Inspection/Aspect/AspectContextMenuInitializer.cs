/*
 * Before a context menu opens on this form, enables the DeleteRow menu entry only when a data row
 * of the DataMtx matrix is right-clicked. It also records that row's zero-based index in the
 * DeletedRow user data source, or -1 when deletion is disabled. Row validity is judged against the
 * row count of the form's Data table, and every COM object obtained is released in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Aspect
{
    [EnableEvent("DORBEFEN_InsAspect")]
    internal class AspectContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                Form grid = eventInfo.CurrentForm;
                Menus menus = grid.Menu;
                MenuItem menuItem = menus.Item("DeleteRow");

                DataSource dataSource = grid.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dataTable = dataTables.Item("Data");
                DataRows dataRows = dataTable.Rows;

                try
                {
                    // Clicks on any other item disable deletion and clear the stored row.
                    if (eventInfo.ItemUID != "DataMtx")
                    {
                        menuItem.Enabled = false;
                        SetRowNo(dataSource, -1);

                        return;
                    }

                    // The event row is one-based. For example, with 3 data rows, clicks on rows 1
                    // and 2 store 0 and 1, while row 3, higher rows, 0 and -1 are refused.
                    if (eventInfo.Row == -1 || eventInfo.Row == 0 || eventInfo.Row == dataRows.Count || (eventInfo.Row - 1) >= dataRows.Count)
                    {
                        menuItem.Enabled = false;
                        SetRowNo(dataSource, -1);

                        return;
                    }
                    menuItem.Enabled = true;
                    SetRowNo(dataSource, eventInfo.Row - 1);
                }
                finally
                {
                    // This finally block also runs on both early returns, so no path leaves these
                    // COM objects unreleased.
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(menuItem);
                    Memory.ReleaseComObject(menus);
                    Memory.ReleaseComObject(grid);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Writes rowNo as text into the DeletedRow user data source.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources uds = ds.UserDataSources;
            UserDataSource udsRowId = uds.Item("DeletedRow");
            try
            {
                udsRowId.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(udsRowId);
                Memory.ReleaseComObject(uds);
            }
        }
    }
}
