/*
 * Registers an item-event handler through the EnableEvent attribute and overrides five Before and
 * After callbacks with empty bodies, so those events arrive and do nothing here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    [Log]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No body and no base call, so any handling the base class defines for these events does
        /// not run here.
        /// </summary>
        [Log]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Log]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Log]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        [Log]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Log]
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
