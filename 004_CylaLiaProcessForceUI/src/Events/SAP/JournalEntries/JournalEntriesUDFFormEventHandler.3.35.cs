/*
 * Declares an item-event handler bound by its attribute to one form type; it overrides the
 * data-source-load, double-click and edit-report hooks of its base class with empty bodies, so
 * these events add no behaviour here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CoreObjects = CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CoreObjects.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any override here could replace the event object that the
        /// caller sees afterwards.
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

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
