/*
 * Handles item events for the item named in EnableEvent. Its drag, item-press, key-down and
 * got-focus hooks have empty bodies, so the base class versions of these five hooks are not
 * called.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude = true )]
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // Starts as an empty list, not null, so no controls are listed yet.
            validatingControls = new List<string>();
        }

        /// <summary>
        /// Each empty override below drops its event without calling the base.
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
