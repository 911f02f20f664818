/*
 * Overrides the form lifecycle hooks of ApplicationItemEvent for the form whose UID is
 * Constants.FormUID: load, unload, activate, deactivate and close. Each override carries an
 * ItemEvent attribute naming that form, one event type and the after-action phase.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The attribute's FormUID, EventType and ActionType together select which form, event and
        /// phase are routed to this override.
        /// </summary>
        [ItemEvent(FormUID = Constants.FormUID, EventType = ItemEventTypes.FormLoad, ActionType = PItemEventActionTypes.AfterAction)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [ItemEvent(FormUID = Constants.FormUID, EventType = ItemEventTypes.FormUnload, ActionType = PItemEventActionTypes.AfterAction)]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        /// <summary>
        /// Activate and deactivate handlers are paired.
        /// </summary>
        [ItemEvent(FormUID = Constants.FormUID, EventType = ItemEventTypes.FormActivate, ActionType = PItemEventActionTypes.AfterAction)]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [ItemEvent(FormUID = Constants.FormUID, EventType = ItemEventTypes.FormDeactivate, ActionType = PItemEventActionTypes.AfterAction)]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        [ItemEvent(FormUID = Constants.FormUID, EventType = ItemEventTypes.FormClose, ActionType = PItemEventActionTypes.AfterAction)]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
