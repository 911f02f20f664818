/*
 * Overrides five before-event callbacks of ApplicationItemEvent with empty bodies, so none of them
 * changes the form or the event, and no base implementation runs for them.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeLogging(MethodPolicy =LoggingPolicy.DebugOnly)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The empty body leaves the by-ref itemEvent unchanged and does not call base.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// The add, update, delete and load data handlers below likewise do nothing.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
          
        }
    }
}
