/*
 * Sets which of two delete-row context menu entries is enabled when the user right-clicks on a
 * form. The before-right-click handler checks which matrix was clicked and whether the clicked row
 * is in range of that matrix's data table. It then enables at most one entry and saves the
 * zero-based row, or -1, in the "DeletedRow" user data source through SetRowNo. Each COM object it
 * takes from the form is released in a finally block. The after-click handler does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.DI;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Finding
{
    [EnableEvent("DORBEFEN_InsFind")]
    class FindingContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form, menus, data sources and both tables are read before the try block, so the
            // finally block can release every one of them.
            Form form = eventInfo.CurrentForm;
            Menus menus = form.Menu;
            MenuItem deleteRow = menus.Item("DeleteRow");
            MenuItem deleteComponentRow = menus.Item("DeleteCRow");
            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows dt_Rows = dt.Rows;
            DataTable dtClasses = dts.Item("Classes");
            DataRows dt_Rows_Classes = dtClasses.Rows;
            try
            {
                
                // A right-click outside both matrices disables both entries and stores -1, so no
                // earlier row stays recorded.
                if (eventInfo.ItemUID != "DataMtx" && eventInfo.ItemUID != "ClassMtx")
                {
                    deleteRow.Enabled = false;
                    deleteComponentRow.Enabled = false;
                    SetRowNo(ds, -1);
                    return;
                }


                var index = eventInfo.Row;

                // The event row is one-based, and rows 0 and -1 and the row equal to the table
                // count are rejected. For example, with 5 data rows, Row 3 enables DeleteRow and
                // stores 2, but Row 5 enables nothing.
                if (eventInfo.ItemUID == "DataMtx" && eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != dt_Rows.Count && (eventInfo.Row - 1) < dt_Rows.Count)
                {
                    deleteRow.Enabled = true;
                    deleteComponentRow.Enabled = false;
                    SetRowNo(ds, eventInfo.Row - 1);
                    return;
                }
                else if (eventInfo.ItemUID == "ClassMtx" && eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != dt_Rows_Classes.Count && (eventInfo.Row - 1) < dt_Rows_Classes.Count)
                {
                    deleteRow.Enabled = false;
                    deleteComponentRow.Enabled = true;
                    SetRowNo(ds, eventInfo.Row - 1);
                    return;
                }
                else
                {
                    // This is reached for either matrix when the row check fails, and it clears
                    // the state as above.
                    deleteRow.Enabled = false;
                    deleteComponentRow.Enabled = false;
                    SetRowNo(ds, -1);
                }

            }
            finally
            {
                // Objects are released in the reverse order they were obtained, children before
                // their parents.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt_Rows_Classes);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dtClasses);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt_Rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dts);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(deleteComponentRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(deleteRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menus);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

        /// <summary>
        /// Stores the row as text in the form's "DeletedRow" user data source; -1 means no row is
        /// selected.
        /// </summary>
        void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources uds = ds.UserDataSources;
            UserDataSource usDeletedRow = uds.Item("DeletedRow");
            try
            {
                usDeletedRow.ValueEx = rowNo.ToString();
            }
            finally 
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(usDeletedRow);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
            }


        }
    }
}
