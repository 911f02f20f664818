/*
 * Controls the delete-row entry of the right-click menu on the qualification matrix. The entry is
 * enabled only for a matrix row that maps to a row of the "Data" table other than its last. The
 * chosen zero-based row index is stored in the "DeletedRow" user data source, or -1 when deletion
 * is not offered. The COM objects fetched here are released in reverse order once the handler
 * ends.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CoreTools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Qualification;

[EnableEvent("DORBEFEN_QCQual")]
internal class QualificationContextMenuInitializer : ApplicationRightClickEvent
{
    [Log]
    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {
        var form = eventInfo.CurrentForm;
        var menu = form.Menu;
        MenuItem deleteItem = menu.Item("DeleteRow");
        var ds = form.DataSources;
        var dts = ds.DataTables;
        var dt = dts.Item("Data");
        var rows = dt.Rows;

        try
        {
            if (eventInfo.ItemUID == "DataMtx")
            {
                // Matrix rows start at 1 and table rows start at 0. With 5 table rows, clicks on
                // matrix rows 1 to 4 enable deletion and store 0 to 3. A click on row 5 (the
                // last), row 0 or row -1 falls through and disables the entry.
                if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != rows.Count && eventInfo.Row - 1 < rows.Count)
                {
                    deleteItem.Enabled = true;
                    SetRowNo(ds, eventInfo.Row - 1);
                    return;
                }
            }

            deleteItem.Enabled = false;
            SetRowNo(ds, -1);
        }
        finally
        {
            CoreTools.Memory.ReleaseComObject(rows);
            CoreTools.Memory.ReleaseComObject(dt);
            CoreTools.Memory.ReleaseComObject(dts);
            CoreTools.Memory.ReleaseComObject(ds);
            CoreTools.Memory.ReleaseComObject(deleteItem);
            CoreTools.Memory.ReleaseComObject(menu);
            CoreTools.Memory.ReleaseComObject(form);
        }
    }

    private void SetRowNo(DataSource ds, int rowNo)
    {
        var uds = ds.UserDataSources;
        var rowUds = uds.Item("DeletedRow");
        try
        {
            rowUds.ValueEx = rowNo.ToString();
        }
        finally
        {
            CoreTools.Memory.ReleaseComObject(rowUds);
            CoreTools.Memory.ReleaseComObject(uds);
        }
    }

    [Log]
    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
    {

    }
}
