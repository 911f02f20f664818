/*
 * Handles form item events by overriding five after-event callbacks with empty bodies, so none of
 * those events does any work here.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
using CylaLia.Core.UI.Events;
   
    
    /// <summary>
    /// No override calls the base method, so any base-class handling of these five events is
    /// replaced with nothing.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
