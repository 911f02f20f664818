/*
 * Decides, before the context menu opens, whether the "DeleteRow" menu item is enabled. It also
 * stores which data row a deletion would remove in the form's "DeletedRow" user data source, which
 * the menu click handler reads. Outside the "DataMtx" matrix, or on a row that cannot be deleted,
 * it disables the item and stores -1.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Aspect
{
    [EnableEvent("DORBEFEN_InsAspect")]
    internal class AspectContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            Menus menus = form.Menu;
            MenuItem item = menus.Item("DeleteRow");
            DataSource ds = form.DataSources;
            DataTables dataTables = ds.DataTables;
            DataTable data = dataTables.Item("Data");
            DataRows dataRows = data.Rows;
            try
            {
                if (eventInfo.ItemUID != "DataMtx")
                {
                    item.Enabled = false;
                    this.SetRowNo(ds, -1);
                    return;
                }

                // Rejects -1 and 0 (no data row) and the last matrix row; for example, with 5 data
                // rows, rows 1 to 4 are allowed, and row 3 stores index 2.
                if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != dataRows.Count && eventInfo.Row - 1 < dataRows.Count)
                {
                    item.Enabled = true;
                    this.SetRowNo(ds, eventInfo.Row - 1);
                }
                else
                {
                    item.Enabled = false;
                    this.SetRowNo(ds, -1);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(data);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Writes the index as a string, which the click handler parses back to an int, and
        /// releases the COM objects it obtained.
        /// </summary>
        private void SetRowNo(SAPbouiCOM.DataSource ds, int rowNo)
        {
            SAPbouiCOM.UserDataSources udSource = ds.UserDataSources;
            SAPbouiCOM.UserDataSource ud = udSource.Item("DeletedRow");
            try
            {
                ud.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(ud);
                Memory.ReleaseComObject(udSource);
            }
        }
    }
}
