/*
 * Handles item events for the print parameters form by overriding five after-event hooks of the
 * base item-event class, each with an empty body.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// No override calls the base method, so any base handling of these five events is skipped
    /// here.
    /// </summary>
    class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            
        }
    }
}
