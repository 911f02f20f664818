/*
 * Before the context menu opens on a form, decides whether the "DeleteRow" menu entry is usable
 * and records which row of the "Data" table it would act on. Only a right-click on a qualifying
 * row of the "DataMtx" matrix enables the entry; every other case disables it and records -1. The
 * recorded value is written to the "DeletedRow" user data source, and each COM object fetched is
 * released in finally blocks.
 */
using System;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Condition
{
    [EnableEvent("DORBEFEN_InsCond")]
    class ConditionContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            var menu = form.Menu;
            var deleteRow = menu.Item("DeleteRow");
            var ds = form.DataSources;
            var tables = ds.DataTables;
            var data = tables.Item("Data");
            var rows = data.Rows;

            try
            {
                // A click anywhere outside the matrix disables row deletion and clears the stored
                // row.
                if (eventInfo.ItemUID != "DataMtx")
                {
                    deleteRow.Enabled = false;
                    SetRowNo(ds, -1);
                }
                else
                {
                    // Matrix rows are one-based. With 5 table rows, right-clicking row 3 stores
                    // index 2, while row 5 (equal to the count), row 0, row -1 or any row above 5
                    // disables deletion.
                    if (eventInfo.Row != -1 &&
                        eventInfo.Row != 0 &&
                        eventInfo.Row != rows.Count &&
                        eventInfo.Row - 1 < rows.Count)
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
            }
            finally
            {
                // Child objects are released before the objects they were obtained from, ending
                // with the form.
                Tools.Memory.ReleaseComObject(rows);
                Tools.Memory.ReleaseComObject(data);
                Tools.Memory.ReleaseComObject(tables);
                Tools.Memory.ReleaseComObject(ds);
                Tools.Memory.ReleaseComObject(deleteRow);
                Tools.Memory.ReleaseComObject(menu);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Stores the zero-based table row, or -1 for none, as text.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            var userDataSources = ds.UserDataSources;
            var userDataSource = userDataSources.Item("DeletedRow");
            try
            {
                userDataSource.ValueEx = rowNo.ToString();
            }
            finally
            {
                Tools.Memory.ReleaseComObject(userDataSource);
                Tools.Memory.ReleaseComObject(userDataSources);
            }
        }
    }
}
