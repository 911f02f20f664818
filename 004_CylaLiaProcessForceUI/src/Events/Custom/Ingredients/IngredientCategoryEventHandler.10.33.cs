/*
 * Handles item events for the form named in the EnableEvent attribute and sets up its resizing. On
 * form load it reads a default height and width from the form's XML layout and builds a
 * RectangleResizer, using 230 by 560 when either value is zero or reading throws. It then sets
 * isInitResizing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.CustomEvents;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UDO.Custom;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width both come from the same XML file under the current working
                // directory, selected by the "DORBEFEN_IGDCAT_" prefix.
                int height = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");

                // A zero in either dimension discards both values: height 0 with width 600 still
                // gives 230 by 560.
                if (height == 0 || width == 0)
                {
                    this.resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    this.resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                // Any exception while reading the layout also gives 230 by 560, so resizer is set
                // on every path.
                this.resizer = new RectangleResizer(230, 560);
            }
            // This flag is set whether the size came from the XML or from the fallback.
            this.isInitResizing = true;
        }

        /// <summary>
        /// This override and the activate and deactivate overrides below only forward to the base
        /// handler.
        /// </summary>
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
