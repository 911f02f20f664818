/*
 * Sets up sizing for one form's events. On form load it reads a default height and width from a
 * layout XML file, builds a RectangleResizer from them or from a 230 by 560 fallback, and sets
 * isInitResizing; the other overridden events do nothing.
 */
using CylaLia.Core.Application;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.DefaultEventHandler;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.JSON.Ingredients;
using SAPbouiCOM;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width are read separately from the same layout file, using the
                // DORBEFEN_IGDCAT_ prefix.
                var height = Helpers.RectangleResizer.GetDefaultHeight($"{Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml")}", "DORBEFEN_IGDCAT_");
                // The path is built from Environment.CurrentDirectory, so the working directory
                // decides which file is read.
                var width = Helpers.RectangleResizer.GetDefaultWidth($"{Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml")}", "DORBEFEN_IGDCAT_");
                // A zero in either value discards both, so a valid height alone still yields 230
                // by 560.
                if (height == 0 || width == 0) this.resizer = new Helpers.RectangleResizer(230, 560);
                else this.resizer = new Helpers.RectangleResizer(height, width);
            }
            catch (Exception)
            {
                // Any exception while reading, such as a missing file, takes the same fallback.
                this.resizer = new Helpers.RectangleResizer(230, 560);
            }
            // Reached on every path, so the flag is set even when fallback sizes are used.
            isInitResizing = true;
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
