/*
 * Handles item events for the form registered as DORBEFEN_IdgCategory: the constructor sets two
 * inherited fields, and five drag, press, key-down and focus callbacks are overridden with empty
 * bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Handles events of the form registered as DORBEFEN_IdgCategory; the Log aspect traces each call,
    /// including the empty overrides.
    /// </summary>
    [Log]
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            this.isInitResizing = true;
            // Starts with an empty list, so no control names are held here until other code adds
            // them.
            this.validatingControls = new List<string>();
        }

        /// <summary>
        /// None of these empty overrides calls the base version, so each one does nothing for this
        /// form.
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
