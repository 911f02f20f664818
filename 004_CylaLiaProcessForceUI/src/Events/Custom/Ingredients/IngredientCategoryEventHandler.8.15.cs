/*
 * Reacts to item events on the form named in the attribute by first resolving the SAP form UID to
 * its UI wrapper through UI.Factories.GetUIForSapForm and leaving when that wrapper is not an
 * IngredientCategoryForm. Only the key-down handler goes further, calling SetVisibleMat when the
 * pressed character code is 9. The focus, combo and click handlers stop after the lookup.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Collections;
using CylaLia.Core.UI.Forms.Controls;
using CylaLia.ProcessForce.API.Handlers.Validators;
using CylaLia.ProcessForce.Context.Common;
using CylaLia.ProcessForce.UI.Forms.Custom.Masterdata.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Masterdata.Ingredients.Managers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The EnableEvent attribute ties these overrides to the form UID it names.
    /// </summary>
    [EnableEvent(FormUID: "DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The "as" cast yields null for any other wrapper type, so forms of another class fall
            // through the early return.
            IngredientCategoryForm ingredientCategoryForm = UI.Factories.GetUIForSapForm(FormUID) as IngredientCategoryForm;
            if (ingredientCategoryForm == null)
                return;

            // An explicit cast throws InvalidCastException if the event is not a PFItemEvent,
            // unlike the "as" lookup above.
            var pFItemEvent = (PFItemEvent)itemEvent;
            if (pFItemEvent.EventFields.OriginalEvent.CharPressed == 9)
            {
                ingredientCategoryForm.SetVisibleMat();
            }
        }
        /// <summary>
        /// The lookup and null check make up the whole body.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientCategoryForm ingredientCategoryForm = UI.Factories.GetUIForSapForm(FormUID) as IngredientCategoryForm;
            if (ingredientCategoryForm == null)
                return;
        }
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientCategoryForm ingredientCategoryForm = UI.Factories.GetUIForSapForm(FormUID) as IngredientCategoryForm;
            if (ingredientCategoryForm == null)
                return;
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientCategoryForm ingredientCategoryForm = UI.Factories.GetUIForSapForm(FormUID) as IngredientCategoryForm;
            if (ingredientCategoryForm == null)
                return;
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientCategoryForm ingredientCategoryForm = UI.Factories.GetUIForSapForm(FormUID) as IngredientCategoryForm;
            if (ingredientCategoryForm == null)
                return;

        }
    }

}
