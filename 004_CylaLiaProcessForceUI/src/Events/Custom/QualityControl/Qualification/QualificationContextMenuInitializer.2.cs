/*
 * Prepares the Qualification form's DeleteRow context menu item before the menu opens, enabling it
 * only for a matrix row that may be deleted. The chosen row is recorded for
 * QualificationContextMenuEventHandler as a 0-based index in the DeletedRow user data source. When
 * deletion is not allowed, "-1" is stored instead, so the menu handler never acts on a row from an
 * earlier right-click.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Qualification
{
    [EnableEvent("DORBEFEN_QCQual")]
    class QualificationContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            Menus menus = form.Menu;
            MenuItem menuItemDeleteRow = menus.Item("DeleteRow");
            SAPbouiCOM.DataSource dataSources = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
            SAPbouiCOM.DataTable dataTableData = dataTables.Item("Data");
            SAPbouiCOM.DataRows dataRowsData = dataTableData.Rows;
            try
            {
                // A right-click anywhere outside DataMtx disables the item and clears the stored
                // row.
                if (eventInfo.ItemUID != "DataMtx")
                {
                    menuItemDeleteRow.Enabled = false;
                    SetRowNo(dataSources, -1);
                    return;
                }
                var row = eventInfo.Row;
                // Row 0 and -1 are not data rows, and the last row is excluded because its 1-based
                // number equals the table count. With 5 rows in Data, a right-click on row 3
                // enables the item and stores 2, while row 5 disables it.
                if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != dataRowsData.Count && eventInfo.Row - 1 < dataRowsData.Count)
                {
                    menuItemDeleteRow.Enabled = true;
                    SetRowNo(dataSources, eventInfo.Row - 1);
                }
                else
                {
                    menuItemDeleteRow.Enabled = false;
                    SetRowNo(dataSources, -1);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataRowsData);
                Memory.ReleaseComObject(dataTableData);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(menuItemDeleteRow);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Writes the index as text; the menu handler parses it back with Convert.ToInt32.
        /// </summary>
        private void SetRowNo(SAPbouiCOM.DataSource ds, int rowNo)
        {
            SAPbouiCOM.UserDataSources userDataSources = ds.UserDataSources;
            SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("DeletedRow");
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
