/*
 * Prepares the forecast form's context menu on each right-click. It enables Duplicate, DeleteRow
 * and CopyRow depending on the click target and the form mode. It records the clicked row's
 * zero-based data-table index, or -1, in the DeletedRow user data source.
 * ForecastContextMenuEventHandler later reads that value to decide which row to delete or copy.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]

    internal class ForecastContextMenuInitializer : ApplicationRightClickEvent
    {
 
        #region OnRightClickBefore
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            var form = eventInfo.CurrentForm;
            var menu = form.Menu;


            var menuDuplicate = menu.Item("Duplicate");
            var menuReportRow = menu.Item("DeleteRow");
            var menuCopyRow = menu.Item("CopyRow");

            var ds = form.DataSources;
            var dts = ds.DataTables;
            var dt = dts.Item("Rows");
            var dtRows = dt.Rows;


            try
            {
                // Duplicate can only be enabled when the form is in OK mode.
                var formOK = (form.Mode == BoFormMode.fm_OK_MODE);
                // Any click outside RowsMtx disables the row commands and stores -1.
                if (eventInfo.ItemUID != "RowsMtx")
                {
                    menuDuplicate.Enabled = formOK;
                    menuReportRow.Enabled = false;
                    menuCopyRow.Enabled = false;
                    SetRowNo(ds, -1);
                }
                else
                {
                    // Row is one-based. Rows 1 to Count-1 qualify, and -1, 0 and the row equal to
                    // the data table's Count are excluded. With 5 data-table rows, clicking row 3
                    // stores index 2, while clicking row 5 stores -1.
                    if (eventInfo.Row != -1 && eventInfo.Row != 0
                        && eventInfo.Row != dtRows.Count &&
                        (eventInfo.Row - 1) < dtRows.Count)

                    {
                        menuDuplicate.Enabled = false;
                        menuReportRow.Enabled = true;
                        menuCopyRow.Enabled = true;
                        SetRowNo(ds, eventInfo.Row - 1);
                    }
                    else
                    {
                        menuDuplicate.Enabled = formOK;
                        menuReportRow.Enabled = false;
                        menuCopyRow.Enabled = false;
                        SetRowNo(ds, -1);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(dtRows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(menuCopyRow);
                Memory.ReleaseComObject(menuReportRow);
                Memory.ReleaseComObject(menuDuplicate);
                Memory.ReleaseComObject(menu);
                Memory.ReleaseComObject(form);
            }
        }

        #endregion
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Internal Function which setting DeletedRow.ValueEx
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            // Stores the index as text. The handler treats an empty value or -1 as having no
            // target row.
            var uds = ds.UserDataSources;
            var udsDeletedRow = uds.Item("DeletedRow");
            try
            {
                udsDeletedRow.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(udsDeletedRow);
                Memory.ReleaseComObject(uds);
            }
        }

    }
}
