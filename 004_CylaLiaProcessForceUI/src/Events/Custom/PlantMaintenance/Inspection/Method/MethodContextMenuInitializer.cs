/*
 * Enables the form's "DeleteRow" menu on a right-click only when the click lands on a qualifying
 * row of the "DataMtx" matrix, and stores the chosen row's zero-based index in the "DeletedRow"
 * user data source, or -1 when no row qualifies. OnRightClickBefore reads the menu and the "Data"
 * data table, decides, and passes the index to SetRowNo, and both methods release the COM objects
 * they fetch in finally blocks.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Method
{
    [EnableEvent("DORBEFEN_InsMethod")]
    class MethodContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var form = eventInfo.CurrentForm;
                var menus = form.Menu;
                var deleteRow = menus.Item("DeleteRow");

                var ds = form.DataSources;
                var dataTables = ds.DataTables;
                var dt = dataTables.Item("Data");
                var rows = dt.Rows;
                try
                {
                    // A right-click anywhere outside the matrix disables the menu and resets the
                    // stored index to -1.
                    if (eventInfo.ItemUID != "DataMtx")
                    {
                        deleteRow.Enabled = false;
                        SetRowNo(ds, -1);
                        return;
                    }

                    // Rows -1, 0 and the row equal to the table's row count are excluded; with 5
                    // table rows, clicking row 3 enables the menu and stores 2, while clicking row
                    // 5 stores -1.
                    if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != rows.Count &&
                        ((eventInfo.Row - 1) < rows.Count))
                    {
                        deleteRow.Enabled = true;
                        SetRowNo(ds, eventInfo.Row - 1);
                    }
                    else
                    {
                        deleteRow.Enabled = false;
                        SetRowNo(ds, -1);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(ds);

                    Memory.ReleaseComObject(deleteRow);
                    Memory.ReleaseComObject(menus);

                    Memory.ReleaseComObject(form);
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
        /// The index is written as text through ValueEx.
        /// </summary>
        private void SetRowNo(SAPbouiCOM.DataSource ds,int rowNo)
        {
            var userDataSources = ds.UserDataSources;
            var userDataSource = userDataSources.Item("DeletedRow");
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
