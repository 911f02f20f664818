/*
 * Sets up an item-event handler for one form type, setting inherited resizing and validation state
 * and leaving its drag, item-press, key-down and got-focus overrides empty.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute binds this handler to form type "DORBEFEN_IdgCategory", so renaming that form
    /// type requires changing this string too.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // The list starts empty, so this handler registers no validating controls.
            validatingControls = new List<string>();
        }
        /// <summary>
        /// An empty override doesn't call the base method, so any base handling of this event is
        /// dropped.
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

        /// <summary>
        /// Like the other overrides, this leaves itemEvent unchanged even though it is passed by
        /// reference.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }
    }
}
