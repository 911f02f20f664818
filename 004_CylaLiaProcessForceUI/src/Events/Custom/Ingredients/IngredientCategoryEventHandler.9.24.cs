/*
 * Handles load events for an ingredient category form: once the form has loaded, it reads the
 * form's default height and width from its XML definition and builds a resizer from them, falling
 * back to 230 by 560. It then sets isInitResizing. Every other override here is left empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.Core.UI.Attributes;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            try
            {
                // The path is resolved against the process's current directory, so the lookup
                // depends on the working directory at run time.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");

                // A zero from either reading discards both values; height 300 with width 0 still
                // yields 230 by 560.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                // Any exception while reading gets the same fallback size.
                resizer = new RectangleResizer(230, 560);
            }
            // Set on every path, after resizer has been assigned.
            isInitResizing = true;
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
