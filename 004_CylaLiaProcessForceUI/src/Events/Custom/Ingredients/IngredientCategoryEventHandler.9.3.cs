/*
 * Handles item events for the form registered as "DORBEFEN_IdgCategory". Its only logic of its own
 * runs after the form loads: it builds a RectangleResizer from a default height and width read
 * from the form's XML layout, and uses 230 by 560 when those cannot be read. Every other override
 * only forwards to the base ApplicationItemEvent.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Menu;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.DataSource;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Logistics;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Handlers;
using CylaLia.ProcessForce.UI.Events.Decorators;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {


        /// <summary>
        /// Passes straight through to the base handler; it is overridden with no added behaviour.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            base.OnFormLoadAfter(FormUID, ref itemEvent);
            try
            {
                // Both sizes come from the same layout file and the same "DORBEFEN_IGDCAT_" prefix,
                // so a change to the path or prefix has to be made in both calls.
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // If either value is zero, both are replaced. For example, a height of 400 with a
                // width of 0 still yields 230 by 560.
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
                // Any exception from reading the layout is swallowed and gives the same 230 by 560
                // fallback.
                resizer = new RectangleResizer(
                  230, 560);

            }

            // This is set after resizer has been assigned on every path, including the fallback
            // paths.
            isInitResizing = true;

        }

        public override void OnFormUnLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);

        }

    }
}
