/*
 * Before a context-menu click is handled, checks whether the operation-details copy has run and,
 * if so, recalculates the operations' costs. The after-click hook does nothing.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Frontend;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler
        : ApplicationContextMenuEvent
    {
        [LogNotTraced]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Costs are recalculated only when the copy manager reports that a copy was
                // executed, so other menu clicks leave costs unchanged.
                if (OperationDetailsCopyContextMenuManager.CheckIfCopyExecuted())
                    OperationsDetailsEx.RecalculateCosts();
            }
            catch (Exception)
            {
                // A bare rethrow keeps the original stack trace.
                throw;
            }
        }

        [LogNotTraced]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
