/*
 * Handles clicks on the context menu of the "DashConf" matrix. An add-row or delete action edits
 * the "dtConfig" data table, renumbers its "colID" column and reloads "mtxConfig" from the table.
 * It then disposes the menu and leaves the form in update mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [EnableEvent("DashConf")]
    internal class DashboardConfigurationContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;

            // Add-row appends an empty row, then renumbers every row so that "colID" runs from 1
            // to n. For example, three rows become four, with IDs 1, 2, 3 and 4.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                try
                {
                    form.Freeze(true);
                    var dtConfig = form.DataSources.DataTables.Item("dtConfig");
                    dtConfig.Rows.Add();
                    for (var i = 0; i < dtConfig.Rows.Count; i++)
                    {
                        dtConfig.SetValue("colID", i, i + 1);
                    }
                    var mtxConfig = form.Items.Item("mtxConfig").Specific as Matrix;
                    mtxConfig.LoadFromDataSourceEx(false);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                finally
                {
                    // The finally block unfreezes the form and sets update mode even if the edit
                    // throws, so a failed edit does not leave the form frozen.
                    form.Freeze(false);
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }

            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var row = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                // Matrix row numbers start at 1 and data table rows start at 0, hence row - 1. The
                // count check means the last remaining row is never deleted. For example, deleting
                // matrix row 2 of 4 removes index 1 and renumbers the rest 1, 2, 3.
                if (row - 1 >= 0 && form.DataSources.DataTables.Item("dtConfig").Rows.Count > 1)
                {
                    try
                    {
                        form.Freeze(true);
                        var dtConfig = form.DataSources.DataTables.Item("dtConfig");
                        dtConfig.Rows.Remove(row - 1);
                        for (var i = 0; i < dtConfig.Rows.Count; i++)
                        {
                            dtConfig.SetValue("colID", i, i + 1);
                        }
                        var mtxConfig = form.Items.Item("mtxConfig").Specific as Matrix;
                        mtxConfig.LoadFromDataSourceEx(false);
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    }
                    finally
                    {
                        form.Freeze(false);
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                }
            }
        }
    }
}
