/*
 * Handles events for the form registered under "DORBEFEN_IdgCategory". On form load it builds the
 * resizer from the default height and width in the form's XML layout, falling back to a fixed 230
 * by 560 size. The other event overrides only pass the event to the base class.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes are read from the same XML file under the current working directory,
                // using the item prefix "DORBEFEN_IGDCAT_".
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // If either size comes back as zero, both are replaced by the fixed 230 by 560
                // default.
                if (height == 0 || width == 0)
                    resizer = new RectangleResizer(230, 560);
                else
                    resizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                // Any failure while reading, such as a missing file, gives the same default size.
                resizer = new RectangleResizer(230, 560);
            }                
            // The flag is set before the base call, so it is already true when the base load
            // handler runs.
            this.isInitResizing = true;
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
            
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }

    }
}
