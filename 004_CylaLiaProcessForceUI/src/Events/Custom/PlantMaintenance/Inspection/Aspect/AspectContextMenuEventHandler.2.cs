/*
 * Finishes a matrix row deletion after the "DeleteRow" menu item is clicked on this form. It reads
 * the zero-based row index that the right-click handler stored in the "DeletedRow" user data
 * source. It removes that row from the "Data" table and records the row's "OrgCode" in the
 * "Delete" table. It then reloads the "DataMtx" matrix and puts the form into update mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Aspect
{
    [EnableEvent("DORBEFEN_InsAspect")]
    internal class AspectContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Any other menu item is ignored here.
            if (menuEvent.MenuUID == "DeleteRow")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.DataTables dataTables = ds.DataTables;
                SAPbouiCOM.DataTable data = dataTables.Item("Data");
                SAPbouiCOM.DataRows dataRows = data.Rows;
                SAPbouiCOM.DataTable delete = dataTables.Item("Delete");
                SAPbouiCOM.DataRows deleteRows = delete.Rows;
                SAPbouiCOM.UserDataSources udsources = ds.UserDataSources;
                SAPbouiCOM.UserDataSource ud = udsources.Item("DeletedRow");
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item itm = items.Item("DataMtx");
                SAPbouiCOM.Matrix mtx = itm.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.CommonSetting cs = mtx.CommonSetting;
                try
                {
                    form.Freeze(true);
                    // Copies pending matrix edits into the "Data" table first, so that reloading
                    // the matrix below does not discard them.
                    mtx.FlushToDataSource();

                    string rowStr = ud.ValueEx;

                    // "-1" is what the right-click handler stores when deletion was not allowed;
                    // the finally block still unfreezes the form and releases the objects on this
                    // early return.
                    if (string.IsNullOrEmpty(rowStr) || rowStr == "-1")
                    {
                        return;
                    }

                    // The stored index is zero-based, matching DataTable rows; for example,
                    // right-clicking matrix row 3 stores "2".
                    int rowNo = System.Convert.ToInt32(rowStr);
                    string nullValue = data.GetValue("OrgCode", rowNo).ToString();
                    dataRows.Remove(rowNo);
                    deleteRows.Add();
                    // The new row is the last one, at index Count - 1, so each deleted row's
                    // "OrgCode" is appended after any earlier deletions.
                    delete.SetValue("Code", deleteRows.Count - 1, nullValue);

                    mtx.LoadFromDataSourceEx();
                    // Matrix rows are one-based, so dataRows.Count, taken after the removal, is
                    // the last matrix row; with 5 rows and one deleted, this is row 4, column 1.
                    cs.SetCellEditable(dataRows.Count, 1, true);
                    // Switching from OK mode to update mode lets the user save the deletion.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(cs);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(itm);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(ud);
                    Memory.ReleaseComObject(udsources);
                    Memory.ReleaseComObject(deleteRows);
                    Memory.ReleaseComObject(delete);
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(data);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
