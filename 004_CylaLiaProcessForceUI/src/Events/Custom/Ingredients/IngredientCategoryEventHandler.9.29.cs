/*
 * Sets up resizing for the ingredient category form once it loads: the form's default height and
 * width are read from its XML definition and passed to the base class's resizer. If either size is
 * zero or reading throws, a fixed 230 by 560 size is used instead.
 */
using CylaLia.Core.UI.Enums;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using IFormUIWrapper = CylaLia.Core.UI.WrappersV2.AbstractAPIWrappers.IFormUIWrapper;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to events from the form type registered under this identifier.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Both sizes come from the same XML file and item prefix, so a bad file affects
                // both at once.
                var defaultHeight = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero from either read is treated as unusable, and neither read value is used.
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
                // Any exception during reading gets the same fixed size as a zero read.
                resizer = new RectangleResizer(230, 560);
            }

            // Set on every path, after resizer has been assigned.
            isInitResizing = true;
        }
    

        /// <summary>
        /// Unload, activate and deactivate do nothing beyond the base class.
        /// </summary>
        public override void OnFormUnLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
