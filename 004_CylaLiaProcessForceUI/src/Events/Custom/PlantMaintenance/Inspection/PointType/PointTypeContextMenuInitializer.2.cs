/*
 * Before the context menu opens on the event's form, enables that form's "DeleteRow" menu item
 * only for a right-click on an eligible row of the "DataMtx" item. It stores the chosen zero-based
 * row, or -1, in the "DeletedRow" user data source. Every COM object fetched along the way is
 * released in finally blocks, including on the early returns.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.PointType
{
    [EnableEvent("DORBEFEN_InsPntType")]
    class PointTypeContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                Form formActive = eventInfo.CurrentForm;
                Menus menu = formActive.Menu;

                MenuItem menuItem = menu.Item("DeleteRow");
                
                DataSource ds = formActive.DataSources;
                DataTables dts = ds.DataTables;
                DataTable dt = dts.Item("Data");
                DataRows dataRows = dt.Rows;

                try
                {
                    // Right-clicks on any other item disable the menu item and clear the stored
                    // row.
                    if (eventInfo.ItemUID != "DataMtx")
                    {
                        menuItem.Enabled = false;
                        SetRowNo(ds, -1);
                        return;
                    }

                    // The event's row is one-based, and only rows 1 through Count-1 qualify, so 0,
                    // -1 and the last row (Count) are refused. With 5 data rows, Row 3 stores 2,
                    // while Row 5 disables the item and stores -1.
                    if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row !=  dataRows.Count && eventInfo.Row-1 < dataRows.Count)
                    {
                        menuItem.Enabled = true;
                        SetRowNo(ds, eventInfo.Row-1);
                        return;
                    }
                    else
                    {
                        menuItem.Enabled = false;
                        SetRowNo(ds, -1);
                    }
                }
                finally
                {
                    // Objects are released in reverse order of acquisition.
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dts);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(menuItem);
                    Memory.ReleaseComObject(menu);
                    Memory.ReleaseComObject(formActive);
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
        /// Writes rowNo as text into "DeletedRow", where -1 means no row is selected.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            var userDs = ds.UserDataSources;
            UserDataSource uds = userDs.Item("DeletedRow");
            try
            {
                uds.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(userDs);
            }
        }

    }
}
