/*
 * Handles item events for one form type: it sets the initial resizing flag and an empty validation
 * list, then overrides five drag, item-press, key-down and focus hooks with empty bodies that skip
 * the base versions.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Handler is bound to forms of type "DORBEFEN_IdgCategory"; changing this string detaches every
    /// override below from that screen.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // Starts empty, so no control IDs are listed for validation when the handler is
            // constructed.
            validatingControls = new List<string>();
        }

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
