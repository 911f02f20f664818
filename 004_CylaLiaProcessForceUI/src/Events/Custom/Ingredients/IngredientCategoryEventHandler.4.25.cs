/*
 * Overrides five "before" form events (unload, activate, deactivate, close and resize) for the
 * ingredient category screen with empty bodies, so none of them reads or changes the event.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the "DORBEFEN_IdgCategory" form type, so its overrides only run for that
    /// screen's events.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The empty body does not call the base method or touch itemEvent, so any base handling of
        /// this event is skipped.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like the other overrides, this one is empty and does not call the base method.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
