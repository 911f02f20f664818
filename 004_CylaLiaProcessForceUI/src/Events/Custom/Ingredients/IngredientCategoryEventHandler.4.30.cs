/*
 * Five "before" form-event overrides for one form type, each passing its form ID and the event by
 * reference straight to the ApplicationItemEvent base, so the behavior matches the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the form type "DORBEFEN_IdgCategory"; events from other form types
    /// do not reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, the caller sees any replacement of it made in the
        /// base call.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) => base.OnFormUnLoadBefore(FormUID, ref itemEvent);

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent) => base.OnFormActivateBefore(FormUID, ref itemEvent);

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent) => base.OnFormDeactivateBefore(FormUID, ref itemEvent);

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent) => base.OnFormCloseBefore(FormUID, ref itemEvent);

        /// <summary>
        /// Resize, like the other four overrides, adds nothing beyond the base call.
        /// </summary>
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) => base.OnFormResizeBefore(FormUID, ref itemEvent);
    }
}
