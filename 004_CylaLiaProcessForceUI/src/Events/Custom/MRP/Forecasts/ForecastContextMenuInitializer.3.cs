/*
 * Before the Forecast form's context menu opens, this decides which of the Duplicate, DeleteRow
 * and CopyRow entries are enabled. The choice depends on where the click landed and on the form
 * mode. The targeted row is recorded as a zero-based index in the "DeletedRow" user data source
 * through SetRowNo. Every COM object fetched along the way is released in finally blocks.
 */
using System;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// Handles right-clicks only on the DORBEFEN_Forecast form.
    /// </summary>
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                Form form = eventInfo.CurrentForm;
                Menus di = form.Menu;
                MenuItem duplicate = di.Item("Duplicate");
                MenuItem deleteMenu = di.Item("DeleteRow");
                MenuItem copyRow = di.Item("CopyRow");

                var ds = form.DataSources;
                var dataTables = ds.DataTables;
                var row = dataTables.Item(("Rows"));

                var rows = row.Rows;
                try
                {
                    var isOkMode = form.Mode == BoFormMode.fm_OK_MODE;
                    // Clicks outside the RowsMtx matrix offer only Duplicate, and only in OK mode,
                    // and store -1 so no row stays recorded from an earlier click.
                    if (eventInfo.ItemUID != "RowsMtx")
                    {
                        duplicate.Enabled = isOkMode;
                        deleteMenu.Enabled = false;
                        copyRow.Enabled = false;

                        SetRowNo(ds, -1);
                        return;
                    }

                    // Accepts only clicked rows 1 to rows.Count - 1. For example, with 5 data
                    // table rows, rows 1–4 qualify, but 0, -1 and 5 fall to the else branch.
                    if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != rows.Count && eventInfo.Row - 1 < rows.Count)
                    {
                        duplicate.Enabled = false;
                        deleteMenu.Enabled = true;
                        copyRow.Enabled = true;
                        // Converts the one-based matrix row to a zero-based data table index, so a
                        // click on row 3 stores 2.
                        SetRowNo(ds, eventInfo.Row - 1);
                    }
                    else
                    {
                        duplicate.Enabled = isOkMode;
                        deleteMenu.Enabled = false;
                        copyRow.Enabled = false;
                        SetRowNo(ds, -1);
                    }
                }
                finally
                {
                    // Releases the objects in reverse order of acquisition, and does so on both
                    // the early return and any exception.
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(row);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(copyRow);
                    Memory.ReleaseComObject(deleteMenu);
                    Memory.ReleaseComObject(duplicate);
                    Memory.ReleaseComObject(di);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
               throw;
            }
        }

        /// <summary>
        /// Writes the row index as text into the "DeletedRow" user data source. Here -1 marks that
        /// no row is targeted.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            var userDS = ds.UserDataSources;
            var dsRow = userDS.Item("DeletedRow");
            try
            {
                dsRow.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(dsRow);
                Memory.ReleaseComObject(userDS);
            }
        }
    }
}
