/*
 * Handles item events for the ingredient category form: the constructor sets inherited state, and
 * the drag, item-pressed, key-down and got-focus hooks are overridden with empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_IdgCategory" form; events from other forms do not
    /// reach it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // Starts with an empty, non-null list, so no controls are listed for validation on
            // this form.
            validatingControls = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// None of these overrides call the base method, so the base class's versions of these
        /// hooks never run for this form.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent) { }

    }
}
