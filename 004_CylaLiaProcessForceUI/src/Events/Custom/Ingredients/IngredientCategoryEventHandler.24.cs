/*
 * Binds an item-event handler to the form key named in EnableEvent and overrides five hooks, each
 * of which returns at once without touching the event. The constructor only sets two inherited
 * fields.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [ExtremeLogging]
        public IngredientCategoryEventHandler() : base()
        {
            // Starts with isInitResizing true and an empty validatingControls list, so this
            // handler registers no control names for validation.
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        /// <summary>
        /// Each override below leaves itemEvent unchanged, so this class neither alters nor stops
        /// any event it receives.
        /// </summary>
        [ExtremeLogging]
        public override void OnDragBefore(String FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [ExtremeLogging]
        public override void OnDragAfter(String FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [ExtremeLogging]
        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [ExtremeLogging]
        public override void OnKeyDownBefore(String FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [ExtremeLogging]
        public override void OnGotFocusBefore(String FormUID, ref PItemEvent itemEvent)
        {
            return;
        }
    }
}
