/*
 * Hooks the item events tied by the EnableEvent attribute to the id "-392"; all five overridden
 * handlers have empty bodies, so those events reach this class but trigger no action here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Events.ItemEvents;
using CylaLia.ProcessForce.Gantt.GanttObjects;
using CylaLia.ProcessForce.Gantt.OrderHierarchy;
using CylaLia.ProcessForce.UI.Forms.Dialogs.Algorithm.Events.Args;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Events


        /// <summary>
        /// An empty override replaces whatever ApplicationItemEvent does for this event, and
        /// itemEvent passes back by ref unchanged.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        // Printing
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like its After counterpart, this leaves itemEvent untouched, so report editing is not
        /// intercepted here.
        /// </summary>
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
