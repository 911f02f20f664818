/*
 * Decides, on each right-click in the priority form, whether the "DeleteRow" menu entry is
 * offered, and records which data-table row it would remove in the "DeletedRow" user data source.
 * OnRightClickBefore checks the clicked matrix row against the "Data" table's row count, then
 * calls SetRowNo to store a zero-based row index or -1. Every COM wrapper it fetches is released
 * in a finally block.
 */
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Priority
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;

    /// <summary>
    /// Runs only for forms of type DORBEFEN_Priority.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Priority")]
    class PriorityContextMenuInitializer : ApplicationRightClickEvent
    {
		/// <summary>
		/// Runs before the context menu opens, so the enabled state of "DeleteRow" and the stored
		/// row index always match the click that produced the menu.
		/// </summary>
		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var Form = eventInfo.CurrentForm;
                var Menu = Form.Menu;
                var DeleteMenu = Menu.Item("DeleteRow");
                var DataSource = Form.DataSources;
                var DataTables = DataSource.DataTables;
                var DataTable = DataTables.Item("Data");
                var Rows = DataTable.Rows;

                try
                {
                    if (eventInfo.ItemUID == "DataMtx")
                    {
                        // Matrix rows are 1-based, and only rows 1 to Rows.Count-1 qualify; the
                        // final row is never deletable. Example: with 5 table rows, a click on row
                        // 3 enables the menu and stores 2, while a click on row 5 disables it.
                        if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != Rows.Count && eventInfo.Row - 1 < Rows.Count)
                        {
                            DeleteMenu.Enabled = true;
                            // Converts the 1-based matrix row to the 0-based data-table index.
                            SetRowNo(DataSource, eventInfo.Row - 1);
                        }
                        else
                        {
                            DeleteMenu.Enabled = false;
                            // -1 marks "no row chosen", replacing any index left by an earlier
                            // click.
                            SetRowNo(DataSource, -1);
                        }
                    }
                    else
                    {
                        DeleteMenu.Enabled = false;
                        SetRowNo(DataSource, -1);
                    }
                }
                finally
                {
                    // The wrappers are released in the reverse order of acquisition, child objects
                    // before the form, even when the checks throw.
                    Memory.ReleaseComObject(Rows);
                    Memory.ReleaseComObject(DataTable);
                    Memory.ReleaseComObject(DataTables);
                    Memory.ReleaseComObject(DataSource);
                    Memory.ReleaseComObject(DeleteMenu);
                    Memory.ReleaseComObject(Menu);
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Writes the index as text through ValueEx, so -1 becomes "-1", and releases both wrappers
        /// afterwards.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            var UserDataSources = ds.UserDataSources;
            var userDefinedRowNo = UserDataSources.Item("DeletedRow");
            try
            {
                userDefinedRowNo.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(userDefinedRowNo);
                Memory.ReleaseComObject(UserDataSources);
            }
        }
    }
}
