/*
 * Decides, on a right-click in the condition form, whether the DeleteRow menu entry is enabled. It
 * stores either the zero-based Data table index of the clicked row in the "DeletedRow" user data
 * source, or -1 when no row may be deleted, and the menu click handler later reads that value.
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
    internal class ConditionContextMenuInitializer : ApplicationRightClickEvent
    {

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form frm = eventInfo.CurrentForm;
            Menus mns = frm.Menu;
            MenuItem mni = mns.Item("DeleteRow");
            DataSource ds = frm.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows rows = dt.Rows;
            try
            {
                // Clicks outside the DataMtx matrix disable deletion.
                if (eventInfo.ItemUID != "DataMtx")
                {
                    mni.Enabled = false;
                    SetRowNo(ds, -1);
                    return;
                }

                int row = eventInfo.Row;

                // Rows -1 and 0 name no data row, and the row equal to rows.Count is the last
                // matrix row, which is never deletable; with five data rows only matrix rows 1 to
                // 4 qualify.
                if (((row == -1) || (row == 0)) || ((row == rows.Count)))
                {
                    mni.Enabled = false;
                    SetRowNo(ds, -1);
                    return;
                }

                // Rejects clicks past the end of the Data table.
                if (row - 1 >= rows.Count)
                {
                    mni.Enabled = false;
                    SetRowNo(ds, -1);
                    return;
                }

                mni.Enabled = true;
                // Matrix rows are one-based and table rows zero-based, so matrix row 3 is stored
                // as 2.
                SetRowNo(ds, row - 1);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rows);
                Core.DI.Tools.Memory.ReleaseComObject(dt);
                Core.DI.Tools.Memory.ReleaseComObject(dts);
                Core.DI.Tools.Memory.ReleaseComObject(ds);
                Core.DI.Tools.Memory.ReleaseComObject(mni);
                Core.DI.Tools.Memory.ReleaseComObject(mns);
                Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }



        /// <summary>
        /// Writes the row index as text into the "DeletedRow" user data source and releases the COM
        /// wrappers it fetched.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources uds = ds.UserDataSources;
            UserDataSource udsx = uds.Item("DeletedRow");
            try { udsx.ValueEx = rowNo.ToString(); }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(udsx);
                Core.DI.Tools.Memory.ReleaseComObject(uds);
            }
        }
    }
}
