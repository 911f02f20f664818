/*
 * Handles Add and Delete context-menu clicks on the "DashConf" form's "mtxConfig" matrix by
 * editing its backing data table "dtConfig". Each change renumbers "colID" so it stays a 1-based
 * sequence, then reloads the matrix from the table and disposes the context menu. The form is
 * frozen while this runs. Afterwards the finally blocks unfreeze it and switch it to update mode,
 * even if an exception was thrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [EnableEvent("DashConf")]
    class DashboardConfigurationContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log(LogLevel = LogLevel.Debug)]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        [Log(LogLevel = LogLevel.Debug)]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only the after-click handler acts; the click type decides whether a row is added or
            // removed.
            var form = menuEvent.CurrentForm;
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                try
                {
                    form.Freeze(true);
                    var dt = form.DataSources.DataTables.Item("dtConfig");                    
                    // The new row is appended at the end, so renumbering gives it the highest
                    // "colID".
                    dt.Rows.Add();
                    var rowNumber = form.DataSources.DataTables.Item("dtConfig").Rows.Count;
                    // Renumbers every row from scratch, so IDs stay contiguous whatever the prior
                    // values were; with three rows the IDs become 1, 2, 3.
                    for (int iterator = 0; iterator < dt.Rows.Count; iterator++)
                    {
                        dt.SetValue("colID", iterator, iterator + 1);
                    }                                     
                    (form.Items.Item("mtxConfig").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx();
                    // The menu is disposed only on success; an exception skips this but still
                    // reaches the finally.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                finally
                {
                    form.Freeze(false);
                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var currentClickedRow = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                // Matrix row numbers are 1-based, so the data table index is one less. A click
                // with no valid row is ignored, and so is deleting when only one row remains.
                if (currentClickedRow - 1 >= 0 && form.DataSources.DataTables.Item("dtConfig").Rows.Count > 1)
                {                    
                    try
                    {
                        form.Freeze(true);
                        var dt = form.DataSources.DataTables.Item("dtConfig");
                        dt.Rows.Remove(currentClickedRow - 1);

                        // After removing, for example, the second of three rows, the two remaining
                        // rows get IDs 1 and 2.
                        for (int iterator = 0; iterator < dt.Rows.Count; iterator++)
                        {
                            dt.SetValue("colID", iterator, iterator + 1);
                        }
                        (form.Items.Item("mtxConfig").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx();
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                    finally
                    {
                        form.Freeze(false);
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }
    }
}
