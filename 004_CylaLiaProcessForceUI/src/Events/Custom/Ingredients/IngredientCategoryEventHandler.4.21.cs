/*
 * Handles the before-phase unload, activate, deactivate, close and resize events for the form
 * named in the EnableEvent attribute. Each override only forwards its form ID and event to the
 * ApplicationItemEvent base, so the behavior is the base class's.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so the base call may replace it; code placed before that
        /// call sees the incoming event.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseBefore(FormUID, ref itemEvent);
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);
        }
    }
}
