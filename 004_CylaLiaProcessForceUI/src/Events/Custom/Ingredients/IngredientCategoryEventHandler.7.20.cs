/*
 * Vetoes deletion of an ingredient category when the database says the category's code cannot be
 * removed. Before the delete goes through, it reads the category object from the current form and
 * checks its code. If the check fails, it shows an error and cancels the event. The other
 * overrides are empty or only call the base class.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormDataDeleteBefore(String FormUID, ref PItemEvent itemEvent)
        {

            // The check runs only in the before phase of the delete event.
            if (itemEvent.BeforeAction)
            {
                var ingCategory = formData.GetCurrentFormActualType<Core.UI.Forms.Custom.Ingredients.IngredientCategory>(FormUID)
                                            .IngredientCategoryOM;
                if (!Database.IngredientsCategories.AbleToDelete(ingCategory.Code))
                {
                    Messages.WriteError("You cannot delete this category");
                    // Setting BubbleEvent to false stops the event from going on to the delete.
                    itemEvent.BubbleEvent = false;
                    // SendWait sends a Backspace keystroke to the active window and waits until it
                    // has been processed.
                    System.Windows.Forms.SendKeys.SendWait("{BACKSPACE}");
                }
            }
        }

        [Log]
        public override void OnFormDataLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnPickerClickedBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnGridSortBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // Only the base class's sort handling runs here.
            base.OnGridSortBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
