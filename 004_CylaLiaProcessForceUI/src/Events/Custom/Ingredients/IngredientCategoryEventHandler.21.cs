/*
 * Handles item events for the ingredient category form by overriding five drag, item-pressed,
 * key-down and got-focus callbacks with empty bodies that never call the base versions.
 */
using CylaLia.Core.UI.Events;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms do not
    /// reach it.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with isInitResizing set to true and validatingControls empty, so no control names
        /// are listed yet.
        /// </summary>
        public IngredientCategoryEventHandler() : base() { isInitResizing = true; validatingControls = new List<string>(); }

        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent) { }
        /// <summary>
        /// Gaining focus runs no code in this handler.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
