/*
 * Controls the DeleteRow context-menu entry on the DORBEFEN_Priority form before the menu opens. A
 * right-click on a valid row of the DataMtx matrix enables DeleteRow and stores that row's
 * zero-based index in the form's DeletedRow user data source. Any other click disables the entry
 * and stores -1. Every COM object it fetches is released before the event returns.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Priority
{
    [EnableEvent("DORBEFEN_Priority")]
    class PriorityContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// COM handles are all fetched before the branches so the finally block can release them,
        /// in reverse order of acquisition, whichever branch returns.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var form = eventInfo.CurrentForm;
                var menus = form.Menu;

                var menuItem = menus.Item("DeleteRow");

                DataSource dataSource = form.DataSources;

                DataTables dataTables = dataSource.DataTables;
                DataTable dt = dataTables.Item("Data");

                DataRows dataRows = dt.Rows;


                try
                {
                    // A click outside the matrix resets the stored row to -1, so an index left
                    // from an earlier click cannot remain stored.
                    if (eventInfo.ItemUID != "DataMtx")
                    {
                        menuItem.Enabled = false;
                        SetRowNo(dataSource, -1);
                        return;
                    }

                    // Event rows are one-based. Row -1 and row 0 are rejected, and so is a row
                    // equal to the Data table's row count. With 5 data rows only rows 1 to 4
                    // qualify. A click on row 3 enables DeleteRow and stores 2.
                    if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != dataRows.Count && eventInfo.Row - 1 < dataRows.Count)
                    {
                        menuItem.Enabled = true;
                        SetRowNo(dataSource, eventInfo.Row - 1);
                        return;
                    }

                    menuItem.Enabled = false;
                    SetRowNo(dataSource, -1);
                    return;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menuItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menus);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the index as text into the DeletedRow user data source, where it stays on the
        /// form after the event returns. A value of -1 means no row is selected.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            var uds = ds.UserDataSources;
            var udsItem = uds.Item("DeletedRow");
            try
            {
                udsItem.ValueEx = rowNo.ToString();
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
            }
        }

    }
}
