/*
 * Controls the right-click menu so that the DeleteRow entry is enabled only for rows of the
 * DataMtx matrix backed by the Data table, leaving out that table's last row. The clicked
 * position, or -1 when deletion is not allowed, is written into the DeletedRow user data source so
 * that later handlers can read which row the menu acts on. Every COM object obtained along the way
 * is released in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Exceptions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Class
{
    [EnableEvent("DORBEFEN_Class")]
    class ClassContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Runs before the context menu opens, and rewrites both the menu item's state and the
        /// stored row on each right-click that gets this far.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form sapForm = null;
            
            Menus menu = null;
            MenuItem sapMenuItem = null;
            DataSource dataSource = null;
            DataTables dt = null;
            DataTable Data = null;
            DataRows rows = null;

            try
            {
                sapForm = eventInfo.CurrentForm;
                menu = sapForm.Menu;
                sapMenuItem = menu.Item("DeleteRow");
                dataSource = sapForm.DataSources;
                dt = dataSource.DataTables;
                Data = dt.Item("Data");
                rows = Data.Rows;

                // The event reports a 1-based matrix row while the Data table is 0-based, so Row 1
                // maps to index 0 and a Row of 0 gives -1.
                int row = eventInfo.Row - 1;

                // With three table rows, indices 0 and 1 qualify but index 2, the last row, does
                // not. Clicks outside DataMtx, or on a Row of 0 or less, also disable the item.
                bool isEnabled = (eventInfo.ItemUID == "DataMtx" && row >= 0 && row < rows.Count - 1);
                sapMenuItem.Enabled = isEnabled;
                SetRowNo(dataSource, isEnabled ? row : -1);                
            }
            catch(Exception)
            {
                throw;
            }
            finally
            {
                // Objects are released in reverse order of acquisition, so each child is released
                // before the object it came from.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Data);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sapMenuItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menu);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sapForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            
        }

        /// <summary>
        /// Stores rowNo as text in the DeletedRow user data source. Passing -1 means no row is
        /// marked for deletion.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources ueDataSources = null;
            UserDataSource ueDataSource = null;
            try
            {
                ueDataSources = ds.UserDataSources;
                ueDataSource = ueDataSources.Item("DeletedRow");
                ueDataSource.ValueEx = rowNo.ToString();
            }
            catch(Exception)
            {
                throw;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ueDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ueDataSources);
            }
        }
    }
}
