/*
 * Attaches to the form identified by "-392" through EnableEvent and overrides five menu, picker
 * and print callbacks with empty bodies, so each event only passes through PostSharp's Log aspect.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;




namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref itemEvent is left untouched in every override.
        /// </summary>
        [Log]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        [Log]
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Log]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Log]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

    
    }
}
