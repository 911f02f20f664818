/*
 * When the form loads, the handler reads a default height and width for the "DORBEFEN_IGDCAT_"
 * prefix from the form's XML definition and builds a RectangleResizer from them. If either value
 * is zero or reading throws, it uses 230 by 560 instead. It then sets isInitResizing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Routes item events of the form type "DORBEFEN_IdgCategory" to this handler; the empty overrides
    /// leave those events with no added behaviour.
    /// </summary>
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
                
                try
                {
                    // The XML path is resolved against the process's current directory, so a
                    // different working directory makes this read fail and triggers the fallback.
                    var height = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                    var width = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                    // A zero in either dimension discards both values, so height 300 with width 0
                    // still yields 230 by 560.
                    if (height == 0 || width == 0)
                        resizer = new RectangleResizer(230, 560);
                    else
                        resizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    // Any failure while reading the XML gets the same fixed size, so resizer is
                    // always assigned before the flag is set.
                    resizer = new RectangleResizer(230, 560);
                } 
                isInitResizing = true;
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception and keeps its original stack trace.
                throw;
            }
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
