/*
 * Defines an internal item-event handler whose five form lifecycle overrides (load, unload,
 * activate, deactivate and close) all have empty bodies, so the handler takes no action on those
 * events.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect is applied here with AttributeExclude set to false, so calls to
    /// these empty overrides are still logged.
    /// </summary>
    [Log(AttributeExclude = false)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        
        #region FormEvents

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
