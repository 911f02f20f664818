/*
 * Before the context menu opens on this form, enables the DeleteRow menu entry only for a
 * right-click on an accepted row of the DataMtx matrix. It writes the matching zero-based row
 * index, or -1 otherwise, into the DeletedRow user data source. Every COM object fetched along the
 * way is released in finally blocks.
 */
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Forms;
using CommonForms = CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.CommonForms.Forms;

using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using SBO = SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.PointType
{
    [EnableEvent("DORBEFEN_InsPntType")]
    class PointTypeContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// All COM objects are fetched before the try so that the finally block can release each of
        /// them whichever branch runs.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SBO.Form form = eventInfo.CurrentForm;
            SBO.Menus oMenus = form.Menu;
            SBO.MenuItem oDeleteRow = oMenus.Item("DeleteRow");
            SBO.DataSource dataSource = form.DataSources;
            SBO.DataTables dataTables = dataSource.DataTables;
            SBO.DataTable data = dataTables.Item("Data");
            SBO.DataRows rows = data.Rows;
            try
            {
                // A click anywhere outside the matrix disables deletion and stores -1.
                if (eventInfo.ItemUID != "DataMtx")
                {
                    oDeleteRow.Enabled = false;
                    SetRowNo(dataSource, -1);
                }
                else
                {
                    // The code treats Row as one-based, so -1, 0 and any Row past the Data table's
                    // count are rejected, and so is a Row equal to that count. With 5 rows,
                    // right-clicking row 3 enables deletion and stores 2, while row 5 stores -1.
                    if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != rows.Count && eventInfo.Row - 1 < rows.Count)
                    {
                        oDeleteRow.Enabled = true;
                        SetRowNo(dataSource, eventInfo.Row - 1);
                    }
                    else
                    {
                        oDeleteRow.Enabled = false;
                        SetRowNo(dataSource, -1);
                    }
                }
            }
            finally
            {
                // Release objects from memory ======
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDeleteRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMenus);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                // Release objects from memory ======
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {


        }

        /// <summary>
        /// Stores the row number as text in DeletedRow; only the two objects fetched here are
        /// released, and the caller releases ds.
        /// </summary>
        private void SetRowNo(SBO.DataSource ds, int rowNo)
        {

            SBO.UserDataSources uds = ds.UserDataSources;
            SBO.UserDataSource deleteRow = uds.Item("DeletedRow");
            try
            {
                deleteRow.ValueEx = rowNo.ToString();
            }
            finally
            {
                // Release objects from memory ======
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(deleteRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
            }
        }


    }
}
