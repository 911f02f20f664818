/*
 * Handles item events for the ID given to the EnableEvent attribute. Its drag, item-pressed,
 * key-down and got-focus overrides have empty bodies, so each call only passes through the
 * PostSharp Log aspect.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            // Turns on the inherited resizing flag before the handler receives any event.
            isInitResizing = true;
            // Starts with no control names, so no controls are listed for validation.
            validatingControls = new List<string>();
        }
        [Log]
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
