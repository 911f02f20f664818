/*
 * Handles item events for the ingredient category form: the constructor sets inherited resize and
 * validation state, and the drag, item-press, key-down and got-focus events get empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms never reach
    /// it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler() {

            // Set at construction, so the flag is already on when the first event arrives.
            isInitResizing = true;
            // Starts empty, so no control is named for validation.
            validatingControls = new List<string>();
        }
        /// <summary>
        /// These overrides never call the base method, so the base handling for these events does
        /// not run on this form.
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
