/*
 * Handles right-click events by giving the current logging context a new transaction id before the
 * context menu is processed, and does nothing afterwards.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom.Context;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.Handlers;
using CylaLia.ProcessForce.UI.Events.Custom.MonitoringAndPlanningBoard;
using CylaLia.ProcessForce.UI.Events.Custom.MonitoringAndPlanningBoard.RightClick;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this class; it starts as an empty
        /// string.
        /// </summary>
        protected static string LicensePlateFormUid = string.Empty;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Runs in the before phase, so the new id is already in place before any later
            // handling of the same right-click.
            LogContext.Current.TransactionId = GenerateTransactionId();
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
