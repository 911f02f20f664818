/*
 * Decides, on each right-click, whether the "DeleteRow" context menu is offered on the
 * Qualification form. The menu is enabled only over a deletable data row of matrix "DataMtx". The
 * row's zero-based "Data" index, or "-1" otherwise, goes into the "DeletedRow" user data source,
 * which QualificationContextMenuEventHandler reads when the menu is clicked.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Qualification;

[EnableEvent("DORBEFEN_Qualifctn")]
class QualificationContextMenuInitializer : ApplicationRightClickEvent
{
    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
        var form = eventInfo.CurrentForm;
        var menu = form.Menu;
        var deleteMenu = menu.Item("DeleteRow");

        var ds = form.DataSources;
        var tables = ds.DataTables;
        var dt = tables.Item("Data");
        var rows = dt.Rows;
        try
        {
            // Clicks outside the matrix still reset the stored row, so a stale index from an
            // earlier click cannot be deleted.
            if (eventInfo.ItemUID != "DataMtx")
            {
                deleteMenu.Enabled = false;
                this.SetRowNo(ds, -1);
                return;
            }

            var selectedRow = eventInfo.Row;
            // Matrix rows are one-based, so Row - 1 is the "Data" index. Rows -1 and 0 and the row
            // equal to rows.Count are rejected. Example: with rows.Count 4, right-clicking row 2
            // stores "1", while row 4 stores "-1".
            if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != rows.Count && eventInfo.Row - 1 < rows.Count)
            {
                deleteMenu.Enabled = true;
                this.SetRowNo(ds, eventInfo.Row - 1);
            }
            else
            {
                deleteMenu.Enabled = false;
                this.SetRowNo(ds, -1);
            }
        }
        finally
        {
            Memory.ReleaseComObject(rows);
            Memory.ReleaseComObject(dt);
            Memory.ReleaseComObject(tables);
            Memory.ReleaseComObject(ds);
            Memory.ReleaseComObject(deleteMenu);
            Memory.ReleaseComObject(menu);
            Memory.ReleaseComObject(form);
        }
    }

    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
    }

    /// <summary>
    /// Stores rowNo as text in "DeletedRow" and releases the two COM objects it fetched.
    /// </summary>
    private void SetRowNo(DataSource ds, int rowNo)
    {
        var uds = ds.UserDataSources;
        var deletedRow = uds.Item("DeletedRow");
        try
        {
            deletedRow.ValueEx = rowNo.ToString();
        }
        finally
        {
            Memory.ReleaseComObject(deletedRow);
            Memory.ReleaseComObject(uds);
        }
    }
}
