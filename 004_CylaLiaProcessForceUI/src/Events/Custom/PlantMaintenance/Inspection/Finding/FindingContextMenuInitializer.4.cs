/*
 * Runs before the context menu opens and decides which of the two delete entries, DeleteRow or
 * DeleteCRow, is enabled. It also records the clicked row for FindingContextMenuEventHandler. The
 * zero-based row goes into the DeletedRow user data source through SetRowNo, which writes -1
 * whenever no deletion is allowed. Only a right-click on a qualifying row of DataMtx or ClassMtx
 * enables the entry for that matrix.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Finding
{
    [EnableEvent("DORBEFEN_InsFind")]
    class FindingContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            Menus mn = form.Menu;
            MenuItem miRowDelete = mn.Item("DeleteRow");
            MenuItem miClassRowDelete = mn.Item("DeleteCRow");
            DataSource ds = form.DataSources;
            DataTables dTs = ds.DataTables;
            DataTable findingsDT = dTs.Item("Data");
            DataRows findingsRows = findingsDT.Rows;
            DataTable classesDT = dTs.Item("Classes");
            DataRows classesRows = classesDT.Rows;
            try
            {
                // Clicks outside both matrices disable both entries and clear the stored row, so a
                // stale index from an earlier click cannot be deleted.
                if (eventInfo.ItemUID != "DataMtx" && eventInfo.ItemUID != "ClassMtx")
                {
                    miRowDelete.Enabled = false;
                    miClassRowDelete.Enabled = false;
                    SetRowNo(ds, -1);
                    return;
                }
                var eventInfoRow = eventInfo.Row;
                if (eventInfo.ItemUID == "DataMtx" && eventInfo.Row != -1)
                {
                    // Matrix rows are numbered from 1, while data table rows start at 0; row 0 and
                    // the row equal to the table count are excluded. With 5 data rows,
                    // right-clicks on rows 1 to 4 enable DeleteRow and store 0 to 3, while row 5
                    // leaves it disabled.
                    if (eventInfo.Row != 0 && eventInfo.Row != findingsRows.Count && (eventInfo.Row - 1) < findingsRows.Count)
                    {
                        miRowDelete.Enabled = true;
                        miClassRowDelete.Enabled = false;
                        SetRowNo(ds, eventInfo.Row - 1);
                    }
                    else
                    {
                        miRowDelete.Enabled = false;
                        miClassRowDelete.Enabled = false;
                        SetRowNo(ds, -1);
                    }

                    return;
                }
                // Applies the same check against the Classes table and enables only DeleteCRow.
                if (eventInfo.ItemUID == "ClassMtx" && eventInfo.Row != -1)
                {
                    if (eventInfo.Row != 0 && eventInfo.Row != classesRows.Count && (eventInfo.Row - 1) < classesRows.Count)
                    {
                        miRowDelete.Enabled = false;
                        miClassRowDelete.Enabled = true;
                        SetRowNo(ds, eventInfo.Row - 1);
                    }
                    else
                    {
                        miRowDelete.Enabled = false;
                        miClassRowDelete.Enabled = false;
                        SetRowNo(ds, -1);
                    }
                    return;
                }
                // Reached when either matrix reports row -1; both entries are disabled and the
                // stored row is cleared.
                miRowDelete.Enabled = false;
                miClassRowDelete.Enabled = false;
                SetRowNo(ds, -1);
            }
            finally
            {

                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(dTs);
                Memory.ReleaseComObject(findingsDT);
                Memory.ReleaseComObject(findingsRows);
                Memory.ReleaseComObject(classesDT);
                Memory.ReleaseComObject(classesRows);
                Memory.ReleaseComObject(miRowDelete);
                Memory.ReleaseComObject(miClassRowDelete);
                Memory.ReleaseComObject(mn);
                Memory.ReleaseComObject(form);
            }

        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
        /// <summary>
        /// Writes the row index as text because the handler reads it back as a string and parses
        /// it. It releases its own COM wrappers, so callers only pass the data source.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources uds = ds.UserDataSources;
            UserDataSource uds_delete = uds.Item("DeletedRow");
            try
            {
                uds_delete.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(uds_delete);
                Memory.ReleaseComObject(uds);
            }

        }
    }
}
