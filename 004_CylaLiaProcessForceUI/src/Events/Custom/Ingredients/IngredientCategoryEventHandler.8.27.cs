/*
 * Handles events for one custom form type: after its data source loads, a form wrapper fills a
 * combo box, and after the form loads, a resizer is set up from default dimensions read from the
 * form's XML layout. When either dimension is zero or reading fails, it falls back to a height of
 * 230 and a width of 560. Unload, activate and deactivate do nothing.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Extensions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{

    [EnableEvent(formType: "DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IngredientCategoryForm ingredientCategoryForm = new IngredientCategoryForm(FormUID);
            // The combo box is filled only after the base handler has run.
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
            ingredientCategoryForm.FillComboBox();
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                var width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero from either lookup makes both dimensions fall back together, so a read
                // value is never paired with a default.
                if (height == 0 || width == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(230, 560);
            }
            // Set on every path, including after a failed read.
            this.isInitResizing = true;
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
