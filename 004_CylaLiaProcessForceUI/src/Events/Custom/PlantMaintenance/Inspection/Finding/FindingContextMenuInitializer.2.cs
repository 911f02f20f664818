/*
 * Before a right-click on this form, enables at most one of two row-deletion menu entries and
 * records the zero-based clicked row, or -1, in the "DeletedRow" user data source.
 * OnRightClickBefore gets the form, its menus and the "Data" and "Classes" data tables. It checks
 * which matrix was clicked and whether the row lies in range, then calls SetRowNo. Every COM
 * object it obtains is released in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Finding
{
  [EnableEvent("DORBEFEN_InsFind")]
  internal class FindingContextMenuInitializer : ApplicationRightClickEvent
  {
    /// <summary>
    /// Writes the index as text into "DeletedRow", so that field reflects the latest right-click.
    /// It holds -1 when no row applies, otherwise a zero-based data table index.
    /// </summary>
    private void SetRowNo(DataSource ds, int rowNo)
    {
        var uds = ds.UserDataSources;
        var uds_DeletedRow = uds.Item("DeletedRow");
        try
        {
            uds_DeletedRow.ValueEx = rowNo.ToString();
        }
        finally
        {
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds_DeletedRow);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
        }
    }

    /// <summary>
    /// Does nothing; all menu and row decisions are made before the menu opens.
    /// </summary>
    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {

    }

    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
            var frm = eventInfo.CurrentForm;
            SAPbouiCOM.Menus menus = null;
            MenuItem menuItem = null;
            MenuItem menuLines = null;
            SAPbouiCOM.DataSource ds = null;
            DataTables dts = null;
            DataTable datatable = null;
            DataRows dataRows = null;
            DataTable dtClass = null;
            DataRows dtClassRows = null;
        
            try
            {
                frm = eventInfo.CurrentForm;
                menus = frm.Menu;
                menuItem = menus.Item("DeleteRow");
                menuLines = menus.Item("DeleteCRow");
                ds = frm.DataSources;
                dts = ds.DataTables;
            
                datatable = dts.Item("Data");
                dataRows = datatable.Rows;

                dtClass = dts.Item("Classes");
                dtClassRows = dtClass.Rows;
                // A click on any item other than the two matrices disables both entries and clears
                // the stored row.
                if (eventInfo.ItemUID != "DataMtx"&& eventInfo.ItemUID != "ClassMtx")
                {
                        menuItem.Enabled = false;
                        menuLines.Enabled = false;

                        SetRowNo(ds, -1);

                        return;
                    }

                // Row is one-based, so 0 and -1 are rejected, and the two count checks together
                // accept only 1 to Count-1. With 5 data rows, Row 3 enables DeleteRow and stores
                // 2, while Row 5 falls through and disables both.
                if (eventInfo.ItemUID == "DataMtx" && eventInfo.Row != -1 &&
                    eventInfo.Row != 0 && eventInfo.Row != dataRows.Count &&
                    eventInfo.Row - 1 < dataRows.Count)
                {
                    menuItem.Enabled = true;
                    menuLines.Enabled = false;

                    SetRowNo(ds, eventInfo.Row - 1);
                    
                    return;
                }
                else if (eventInfo.ItemUID == "ClassMtx" && eventInfo.Row != -1 &&
                    eventInfo.Row != 0 && eventInfo.Row != dtClassRows.Count &&
                    eventInfo.Row - 1 < dtClassRows.Count)
                {
                    menuItem.Enabled = false;
                    menuLines.Enabled = true;

                    SetRowNo(ds, eventInfo.Row - 1);
                    
                    return;
                }
            // Reached when a matrix was clicked outside the accepted row range.
            menuItem.Enabled = false;
            menuLines.Enabled = false;

            SetRowNo(ds, -1);
        }
            finally
            {

                // Objects are released in the exact reverse of the order they were obtained.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dtClassRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dtClass);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datatable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dts);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menuLines);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menuItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menus);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
            }


    }
  }
}
