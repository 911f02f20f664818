/*
 * Of its event overrides, only form load does any work. It reads a default height and width from
 * the form's XML layout under the working directory and builds a RectangleResizer from them, with
 * a 230 by 560 fallback. It then sets isInitResizing.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.BatchAdmin;
using CylaLia.ProcessForce.BatchAdmin.CalculationSnapshots;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.IO;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Forms.ChoosePrinterForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // The path is resolved against the process's current directory, not the assembly
                // location.
                var height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"),"DORBEFEN_IGDCAT_");
                var width = RectangleResizer
                    .GetDefaultWidth(Path.Combine(Environment.CurrentDirectory,
                        "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"),"DORBEFEN_IGDCAT_");
                // A zero in either dimension, for example height 0 and width 400, discards both
                // values and uses the fallback.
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
                // Any exception while reading, such as a missing file, also gets the fallback, so
                // form load does not fail here.
                resizer = new RectangleResizer(230, 560);
            }
            // Every path above assigns resizer before this flag is set.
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
