/*
 * Registers item-event handling for the form named in the EnableEvent attribute. It starts with
 * the inherited resizing-on-init flag set and no controls listed for validation, and overrides the
 * drag, item-pressed, key-down and got-focus hooks with empty bodies, so none of those events gets
 * any handling here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.ModelDatabaseInjection;
using CylaLia.ProcessForce.UI.Events.Custom.Extensions;
using CylaLia.ProcessForce.UI.Events.Custom.Extensions.WhereExtensions;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // The list starts empty, so no control names are listed for validation unless other
            // code adds them.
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
