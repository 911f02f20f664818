/*
 * Lets a user double-click a line in a "DebugSession" form's grid to replay the recorded debug
 * action on that line. The clicked grid row is mapped to its data table row, whose "LineNum" value
 * indexes the session's action list. The action runs with the session in running mode, and a
 * finally block stops that mode afterward. Only scheduling-board actions from sales orders are
 * executed. They are deserialized and handed to the sales order context-menu logic.
 */
using CylaLia.Core.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Diagnostics;
using CylaLia.ProcessForce.Models.Production;
using CylaLia.ProcessForce.UI.Events.SAP.SalesOrder;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DebugSession
{
    [EnableEvent("DebugSession")]
    public class DebugSessionEventHandler : ApplicationItemEvent
    {        
        public DebugSessionEventHandler()
        {
        }

        [Log]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Grid")
            {
                // Negative row values are ignored, so only real data rows start a replay.
                if (itemEvent.Row >= 0)
                {
                    RunSession(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
        }

        private void RunSession(SAPbouiCOM.Form frm, int row)
        {
            var session = DiagnosticManager.GetDebugSession(string.Empty);

            var grid = (frm.Items.Item("Grid").Specific as SAPbouiCOM.Grid);
            // The visible grid row can differ from the data table row, for instance when the grid
            // is sorted or grouped, so the index is translated first.
            int dataTableRowNumber = grid.GetDataTableRowIndex(row);
            SAPbouiCOM.DataTable dataTable = grid.DataTable;

            // "LineNum" is read as an int and used directly as the position in the session's
            // action list.
            var actionIndex = (int)dataTable.GetValue("LineNum", dataTableRowNumber);

            var actionToExecute = session.Actions[actionIndex];
            if (actionToExecute != null)
            {
                try
                {
                    // Running mode brackets the action. Stopping it in finally keeps the session
                    // from staying in running mode if the action throws.
                    session.StartRunningMode();
                    ExecuteAction(actionToExecute);
                }
                finally
                {
                    session.StopRuningMode();
                }
            }
        }

        private void ExecuteAction(DebugAction actionToExecute)
        {
            // Any other action type is skipped silently.
            if (actionToExecute.ActionType == "SalesOrderOpenSchedulingDiagnosticAction")
            {
                OpenSchedulingboard(actionToExecute);
            }
        }

        private void OpenSchedulingboard(DebugAction actionToExecute)
        {
            // The stored parameter is read as a string and deserialized into the business partner
            // name, list and mode used below.
            var parameter = SalesOrderOpenSchedulingDiagnosticActionParameter.Deserialize(actionToExecute.Parameter as string);
            var el = new SalesOrderContextMenuEventHandler();
            el.CreateManufacturingOrdersForDocument_logic("", parameter.BPName, parameter.List, parameter.Mode);
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms whose FormTypeEx is exactly "DebugSession"; the
            // comparison is case-sensitive.
            return itemEvent.FormTypeEx.Equals("DebugSession");
        }
    }
}
