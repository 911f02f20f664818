/*
 * Before a context menu opens on the registered form, enables at most one of the two delete
 * entries, based on which matrix was right-clicked and on which row. It records the chosen
 * zero-based row index in the form's "DeletedRow" user data source, or -1 when no row qualifies.
 * The matrix row from the event is treated as one-based and compared with the row count of the
 * matching data table. Every COM object obtained along the way is released in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Finding
{
    [EnableEvent("DORBEFEN_InsFind")]
    internal class FindingContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form form = null;
            Menus menus = null;
            MenuItem deleteRowMenu = null;
            MenuItem deleteColumnMenu = null;
            DataSource ds = null;
            DataTables dataTables = null;
            DataTable dataDT = null;
            DataRows dataRows = null;
            DataTable classesDT = null;
            DataRows classesRows = null;

            // The menus and both data tables are fetched before the try, so every release in the
            // finally acts on an object that was actually obtained.
            form = eventInfo.CurrentForm;

            menus = form.Menu;
            deleteRowMenu = menus.Item("DeleteRow");
            deleteColumnMenu = menus.Item("DeleteCRow");

            ds = form.DataSources;

            dataTables = ds.DataTables;
            dataDT = dataTables.Item("Data");
            dataRows = dataDT.Rows;

            classesDT = dataTables.Item("Classes");
            classesRows = classesDT.Rows;
            try
            {
                // A click outside both matrices disables both entries and clears the stored row.
                if (!(eventInfo.ItemUID == "DataMtx" || eventInfo.ItemUID == "ClassMtx"))
                {
                    deleteRowMenu.Enabled = false;
                    deleteColumnMenu.Enabled = false;
                    SetRowNo(ds, -1);
                    return;
                }

                // Example: with 5 rows in "Data", a right-click on row 3 enables DeleteRow and
                // stores 2. Row 5 equals Count, and -1 and 0 are also excluded, so none of these
                // reach this branch.
                if (eventInfo.ItemUID == "DataMtx" && eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != dataRows.Count && eventInfo.Row - 1 < dataRows.Count)
                {
                    deleteRowMenu.Enabled = true;
                    deleteColumnMenu.Enabled = false;
                    SetRowNo(ds, eventInfo.Row - 1);
                    return;
                }
                else if (eventInfo.ItemUID == "ClassMtx" && eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != classesRows.Count && eventInfo.Row - 1 < classesRows.Count)
                {
                    deleteRowMenu.Enabled = false;
                    deleteColumnMenu.Enabled = true;
                    SetRowNo(ds, eventInfo.Row - 1);
                    return;
                }
                // Reached when the click is on either matrix but the row checks fail, such as row
                // 0 or the last row.
                deleteRowMenu.Enabled = false;
                deleteColumnMenu.Enabled = false;
                SetRowNo(ds, -1);
            }
            finally
            {
                // Objects are released from the innermost ones back to the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(classesRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(classesDT);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataDT);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(deleteColumnMenu);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(deleteRowMenu);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menus);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done after the menu opens.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            return;
        }

        /// <summary>
        /// Stores rowNo as text through ValueEx. A value of -1 marks that no row is selected for
        /// deletion.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            var userDS = ds.UserDataSources;
            var userDS_DeletedRow = userDS.Item("DeletedRow");
            try
            {
                userDS_DeletedRow.ValueEx = rowNo.ToString();
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS_DeletedRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS);
            }
        }
    }
}
