/*
 * Handles print, print-data and right-click item events for the form type given to EnableEvent by
 * overriding ApplicationItemEvent with empty bodies, so the PostSharp Log aspect is the only work
 * done on each.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
       
       /// <summary>
       /// Each override leaves its ref itemEvent untouched, so the incoming event passes through
       /// unchanged.
       /// </summary>
       [Log("extreeme")]
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
       [Log("extreeme")]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
       [Log("extreeme")]
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
       [Log("extreeme")]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
       [Log("extreeme")]
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
