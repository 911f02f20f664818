/*
 * Decides, before the context menu opens on the priority form, whether the "DeleteRow" menu entry
 * is enabled. It checks the clicked item and row against the "Data" data table. It then stores
 * either the zero-based row index or -1 in the "DeletedRow" user data source, which
 * PriorityContextMenuEventHandler reads when the entry is clicked.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Priority
{
    [EnableEvent("DORBEFEN_Priority")]
    class PriorityContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form currentForm = eventInfo.CurrentForm;
            Menus menus = currentForm.Menu;
            MenuItem menuItem = menus.Item("DeleteRow");
            DataSource ds = currentForm.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows drs = dt.Rows;


            try
            {
                // Right-clicks outside the matrix disable the entry and reset the stored index, so
                // a stale row from an earlier click is not deleted.
                if (eventInfo.ItemUID != "DataMtx")
                {
                    menuItem.Enabled = false;
                    SetRowNo(ds, -1);
                    return;
                }
                else
                {
                    // Only rows 1 to drs.Count - 1 pass. Example: with 5 data-table rows, rows 1
                    // to 4 enable the entry and store 0 to 3, while row 5 and any row beyond it
                    // disable it.
                    if (eventInfo.Row != -1 && // selected a row
                         eventInfo.Row != 0 &&  // not the first row
                         eventInfo.Row != drs.Count && // not the last row 
                         eventInfo.Row - 1 < drs.Count) // make sure were inside the datatable range (avoid empty row select)
                    {
                        menuItem.Enabled = true;
                        SetRowNo(ds, eventInfo.Row - 1);
                    }
                    else
                    {
                        menuItem.Enabled = false;
                        SetRowNo(ds, -1);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(drs);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(menuItem);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

        /// <summary>
        /// Writes the index as text; "-1" is the value the menu handler treats as nothing to
        /// delete.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            //Set User Data Variable
            UserDataSources uds = ds.UserDataSources;
            UserDataSource indexUDS = uds.Item("DeletedRow");
            try
            {
                indexUDS.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(indexUDS);
                Memory.ReleaseComObject(uds);
            }
        }
    }

}
