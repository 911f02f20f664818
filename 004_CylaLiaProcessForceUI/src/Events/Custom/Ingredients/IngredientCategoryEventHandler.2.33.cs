/*
 * Handles five before-phase item events for one form by overriding ApplicationItemEvent hooks,
 * each of which hands the form id and the same event by reference straight to the base class, so
 * the form keeps the base behaviour unchanged.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to the form type DORBEFEN_IdgCategory, so events from other
    /// forms never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler: ApplicationItemEvent
    {

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Passing itemEvent by ref lets any change the base makes to the event reach the
            // caller.
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Custom logic for link presses would go around this call, before or after the base
            // runs.
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }
    }
}
