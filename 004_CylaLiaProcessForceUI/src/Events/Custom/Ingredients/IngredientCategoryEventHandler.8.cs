using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Event handler for Ingredient Category form (DORBEFEN_IdgCategory).
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fires after a key is pressed while a form item has focus.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by ref, so anything the base handler assigns to itemEvent also
            // reaches the caller. Custom logic placed before this call sees the event unchanged,
            // and logic placed after it sees the result.
            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Fires after a form item acquires focus.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This only delegates, so the focus behaviour matches the base class exactly.
            base.OnGotFocusAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Fires after a form item loses focus.
        /// </summary>
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Fires after a combo box selection has been completed.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // By the time this runs, the combo selection has already been applied.
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Fires after a form item is clicked with the mouse.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Keep the base call here as well if you add click handling.
            base.OnClickAfter(FormUID, ref itemEvent);
        }
    }
}
