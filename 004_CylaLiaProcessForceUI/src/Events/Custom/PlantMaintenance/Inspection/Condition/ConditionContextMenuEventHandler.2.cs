/*
 * Completes the DeleteRow context-menu command on the inspection condition form. It reads the
 * matrix row index that the right-click handler stored in the "DeletedRow" user data source,
 * removes that row from the "Data" table and records its OrgCode in the "Delete" table. It then
 * reloads the matrix and marks the form as changed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Condition
{
    /// <summary>
    /// Handles menue events
    /// </summary>
    [EnableEvent(@"DORBEFEN_InsCond")]
    internal class ConditionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        #region Constructor

        #endregion Constructor

        #region Methods

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only the DeleteRow menu entry is handled, and every COM object fetched below is
            // released in the finally block.
            if (menuEvent.MenuUID == @"DeleteRow")
            {
                Form frm = menuEvent.CurrentForm;
                DataSource ds = frm.DataSources;
                DataTables dts = ds.DataTables;
                DataTable dt = dts.Item("Data");
                DataRows rows = dt.Rows;

                DataTable dtDel = dts.Item("Delete");
                DataRows rowsDel = dtDel.Rows;

                UserDataSources uds = ds.UserDataSources;
                UserDataSource udsx = uds.Item("DeletedRow");

                Items its = frm.Items;
                Item it = its.Item("DataMtx");
                Matrix mtx = it.Specific as Matrix;
                CommonSetting cs = mtx.CommonSetting;

                try
                {
                    frm.Freeze(true);
                    // Flushing first pushes unsaved matrix edits into the Data table, so the
                    // reload after the removal does not discard them.
                    mtx.FlushToDataSource();
                    string rowNoToBeDeletedStr = udsx.ValueEx;
                    // An empty value or -1 means the right-click was not on a deletable row;
                    // returning here still runs the finally block, so the form is unfrozen.
                    if (string.IsNullOrEmpty(rowNoToBeDeletedStr) || rowNoToBeDeletedStr == "-1")
                    {
                        return;
                    }

                    // The stored value is already a zero-based table index, so matrix row 3
                    // arrives here as 2.
                    int rowNoToBeDeleted = Convert.ToInt32(rowNoToBeDeletedStr);
                    var oldId = dt.GetValue("OrgCode", rowNoToBeDeleted).ToString();
                    rows.Remove(rowNoToBeDeleted);
                    // The Delete table gains one row per deletion, and its last row, at index
                    // Count - 1, receives the removed OrgCode.
                    rowsDel.Add();
                    dtDel.SetValue("Code", rowsDel.Count - 1, oldId);
                    mtx.LoadFromDataSourceEx();
                    // After the removal, rows.Count equals the one-based matrix number of the last
                    // row; five rows minus one gives matrix row 4, whose first column is made
                    // editable.
                    cs.SetCellEditable(rows.Count, 1, true);
                    // Switching from OK mode to Update mode lets the main button run the save
                    // logic, which only acts in Update mode.
                    if (frm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    frm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(cs);
                    Core.DI.Tools.Memory.ReleaseComObject(mtx);
                    Core.DI.Tools.Memory.ReleaseComObject(it);
                    Core.DI.Tools.Memory.ReleaseComObject(its);
                    Core.DI.Tools.Memory.ReleaseComObject(udsx);
                    Core.DI.Tools.Memory.ReleaseComObject(uds);
                    Core.DI.Tools.Memory.ReleaseComObject(rowsDel);
                    Core.DI.Tools.Memory.ReleaseComObject(dtDel);
                    Core.DI.Tools.Memory.ReleaseComObject(rows);
                    Core.DI.Tools.Memory.ReleaseComObject(dt);
                    Core.DI.Tools.Memory.ReleaseComObject(dts);
                    Core.DI.Tools.Memory.ReleaseComObject(ds);
                    Core.DI.Tools.Memory.ReleaseComObject(frm);
                }
            }
        }

        #endregion Methods
    }
}
