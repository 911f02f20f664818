/*
 * Enables or disables the "DeleteRow" context-menu entry when the user right-clicks on this form,
 * and records which row that entry would delete. A right-click on matrix "DataMtx" over a row that
 * exists in data table "Data" enables it and stores the zero-based row index in user data source
 * "DeletedRow". Any other click disables it and stores -1. Each COM object it fetches is released
 * in finally blocks.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ClosingCode
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ClosingCode;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_CloseCode")]
    internal class ClosingCodeContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var f = eventInfo.CurrentForm;
            var menu = f.Menu;
            var deleteRowMenuItem = menu.Item("DeleteRow");
            var ds = f.DataSources;
            var dts = ds.DataTables;
            var dt = dts.Item("Data");
            var rows = dt.Rows;

            try
            {
                #region Set Delete Row Button State

                // Clicks outside the matrix also reset "DeletedRow" to -1, so an index from an
                // earlier click is not kept.
                if (eventInfo.ItemUID != "DataMtx")
                {
                    deleteRowMenuItem.Enabled = false;
                    this.SetRowNo(ds, -1);
                    return;
                }

                // Row is the one-based matrix row. Values -1 and 0, and a row equal to rows.Count
                // (the last data-table row), are excluded. With 5 rows, clicking row 3 stores 2,
                // while clicking row 5 disables the entry.
                if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != rows.Count && (eventInfo.Row - 1) < rows.Count)
                {
                    deleteRowMenuItem.Enabled = true;
                    this.SetRowNo(ds, (eventInfo.Row - 1));
                }
                else
                {
                    deleteRowMenuItem.Enabled = false;
                    this.SetRowNo(ds, -1);
                }

                #endregion Set Delete Row Button State
            }
            finally
            {
                // Objects are released in reverse order of acquisition. This runs even on the
                // early return.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(deleteRowMenuItem);
                Memory.ReleaseComObject(menu);
                Memory.ReleaseComObject(f);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Writes rowNo as text into "DeletedRow", so -1 is stored as "-1".
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            var uds = ds.UserDataSources;
            var uds_deletedRow = uds.Item("DeletedRow");
            try
            {
                uds_deletedRow.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(uds_deletedRow);
                Memory.ReleaseComObject(uds);
            }
        }
    }
}
