/*
 * Derives from the application item event base and, under the event attribute below, overrides
 * five before/after item event hooks with empty bodies, so none of these events does any work in
 * this class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method or touches itemEvent, so whatever the base
        /// class does for these events is replaced by nothing here.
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
