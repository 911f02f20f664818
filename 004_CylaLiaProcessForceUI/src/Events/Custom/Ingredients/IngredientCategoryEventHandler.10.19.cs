/*
 * Sets up a resizer for the ingredient category form when that form loads, using default height
 * and width read from the form's XML layout file, with a fallback of 230 by 560. The other event
 * overrides have empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    [Log(AttributePriority = 10)]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty, so data source load, unload, activate and deactivate events get no extra handling
        /// here.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both lookups read the same XML file and the same prefix. The path is built from
                // the process's current working directory.
                int height = Helpers.RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = Helpers.RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero from either lookup means falling back to 230 high by 560 wide.
                if ((height == 0) || (width == 0))
                    resizer = new Helpers.RectangleResizer(230, 560);
                else
                    resizer = new Helpers.RectangleResizer(height, width);
            }
            catch (Exception)
            {
                // Any failure while reading the file gets the same fallback size.
                resizer = new Helpers.RectangleResizer(230, 560);
            }
            // Set only after every branch has assigned the resizer.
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
