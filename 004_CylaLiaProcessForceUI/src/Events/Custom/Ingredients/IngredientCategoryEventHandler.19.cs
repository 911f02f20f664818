/*
 * Handles events for one screen type: the constructor turns on init resizing and starts an empty
 * validation list, and the drag, item-press, key-down and got-focus hooks are overridden with
 * empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the screen whose type is "DORBEFEN_IdgCategory"; events from other
    /// screens never reach it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // The list starts empty and nothing is added to it in this class.
            validatingControls = new List<string>();
        }
        /// <summary>
        /// These overrides never call the base method, so these events do nothing here.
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

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
