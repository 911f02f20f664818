/*
 * Handles item events for forms of type DORBEFEN_IdgCategory: the constructor turns on initial
 * resizing and starts an empty list of controls to validate, and the drag, item-pressed, key-down
 * and got-focus overrides take no action.
 */
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Ingredient;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_IdgCategory only; events from other forms do not
    /// reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler() : base()
        {
            isInitResizing = true;
            // Creates an empty list of control IDs, so code reading it finds no entries rather
            // than null.
            validatingControls = new List<string>();
        }

        /// <summary>
        /// Each override below has an empty body, so these events pass without work from this
        /// handler.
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
