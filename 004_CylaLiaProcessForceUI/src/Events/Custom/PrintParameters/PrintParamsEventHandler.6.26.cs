/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, so menu clicks and
 * form data add, update, delete and load get no handling here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override calls the base method, so any base handling for these events is skipped, and
        /// the by-ref itemEvent is left unchanged.
        /// </summary>
        [LogIt]
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [LogIt]
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [LogIt]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [LogIt]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
          
        }

        [LogIt]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

       
        
    }
}
