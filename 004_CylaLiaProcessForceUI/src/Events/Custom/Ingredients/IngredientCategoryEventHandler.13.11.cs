/*
 * Routes after-events of the form named in the attribute to the ingredient category model. Add,
 * update and load each unpack the model with TakeOutValues, act on it, then repack it with
 * PackValues. The repack sits in a finally block, so it runs even when the save or load throws.
 * Delete calls DelData with no unpack or repack around it. Picker clicks do nothing.
 */
using CylaLia.ProcessForce.API.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.FormsModels.ObjectsModels;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Addon.Core.HelperClasses;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Once a new record is added, its unpacked values are saved.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            (formModel as IngredientCategoryObjectModel).TakeOutValues();
            // The finally below keeps the model from being left unpacked if saving fails.
            try
            {
                // When BubbleEvent is false, nothing is saved, but the values are still repacked.
                if (BubbleEvent)
                    (formModel as IngredientCategoryObjectModel)?.SaveFormData();
            }
            finally
            {
                (formModel as IngredientCategoryObjectModel).PackValues();
            }
        }
        /// <summary>
        /// An updated record follows the same unpack, save and repack order as an added one.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            (formModel as IngredientCategoryObjectModel).TakeOutValues();
            try
            {
                if (BubbleEvent)
                    (formModel as IngredientCategoryObjectModel)?.SaveFormData();
            }
            finally
            {
                (formModel as IngredientCategoryObjectModel).PackValues();
            }

        }
        /// <summary>
        /// Deletion runs only while BubbleEvent is true.
        /// </summary>
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (BubbleEvent)
                (formModel as IngredientCategoryObjectModel)?.DelData();
        }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            (formModel as IngredientCategoryObjectModel).TakeOutValues();
            // A loaded record gets its fields filled between the same unpack and repack steps
            // used for saving.
            try
            {
                if (BubbleEvent)
                    (formModel as IngredientCategoryObjectModel)?.LoadFormData();
            }
            finally
            {
                (formModel as IngredientCategoryObjectModel).PackValues();
            }
        }
        /// <summary>
        /// Empty override, so picker clicks on this form take no action here.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
