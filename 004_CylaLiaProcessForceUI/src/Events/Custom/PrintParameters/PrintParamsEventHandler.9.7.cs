/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so these events
 * do nothing here and the base versions never run.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// No override reads or changes the by-reference item event, so callers get it back unchanged.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }


        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

    }
}
