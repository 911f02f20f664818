/*
 * Enables the form's "DeleteRow" menu entry only when a right-click lands on a valid row of the
 * "DataMtx" matrix. The before-handler checks the click, turns the entry on or off, and passes
 * SetRowNo a zero-based row index, or -1 when no row applies, which SetRowNo stores in the
 * "DeletedRow" user data source. COM objects obtained along the way are released in finally
 * blocks.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Qualification
{
    [EnableEvent("DORBEFEN_Qualifctn")]
    internal class QualificationContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, Boolean BubbleEvent, String formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            Menus formMenu = form.Menu;
            MenuItem deleteRowMenuItem = formMenu.Item("DeleteRow");

            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable data = dataTables.Item("Data");
            DataRows dataRows = data.Rows;

            // Each branch returns from inside try, so finally still releases every object fetched
            // above.
            try
            {
                if (eventInfo.ItemUID != "DataMtx")
                {
                    deleteRowMenuItem.Enabled = false;
                    SetRowNo(dataSource, -1);
                    return;
                }

                // Matrix rows are one-based and only rows 1 to Count-1 qualify: with Count 3, Row
                // 2 stores index 1, while Row 3 equals Count and disables the entry.
                if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != dataRows.Count &&
                    eventInfo.Row - 1 < dataRows.Count)
                {
                    deleteRowMenuItem.Enabled = true;
                    SetRowNo(dataSource, eventInfo.Row - 1);
                    return;
                }

                deleteRowMenuItem.Enabled = false;
                SetRowNo(dataSource, -1);
                return;
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(data);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(deleteRowMenuItem);
                Memory.ReleaseComObject(formMenu);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, Boolean BubbleEvent, String formTypeEx)
        {
        }

        /// <summary>
        /// Writes rowNo as text into the "DeletedRow" user data source, where -1 marks that no row
        /// is selected.
        /// </summary>
        private void SetRowNo(DataSource ds, Int32 rowNo)
        {
            UserDataSources userDataSources = ds.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("DeletedRow");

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
