/*
 * Defines an ApplicationItemEvent subclass whose five overridden before-event callbacks all have
 * empty bodies, so none reads or changes the form UID or the ref item event.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler:CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so whatever the base class does for these events is
        /// skipped.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            
          
        }

        public override void OnDoubleClickBefore(string FormUID ,ref Core.UI.Events.PItemEvent itemEvent)
        {
           
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {

        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {

        }

        public override void OnValidateBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {

        }
    }
}
