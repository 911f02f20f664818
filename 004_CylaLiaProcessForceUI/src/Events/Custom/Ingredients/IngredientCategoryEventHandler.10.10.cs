/*
 * Handles events for the form enabled by the attribute above. On form load it builds the resizer
 * from default dimensions read from the form's XML layout, falls back to 230 by 560 when they are
 * missing or unreadable, and then sets isInitResizing. The other overrides only pass the call to
 * the base class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    [Log]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);            
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                // Both dimensions come from the same layout file under the current working
                // directory, read with the same prefix.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), @"DORBEFEN_IGDCAT_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), @"DORBEFEN_IGDCAT_");
                // A zero in either dimension discards both, so height 300 with width 0 gives 230
                // by 560, not 300 by 560.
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
                // Any failure while reading the layout gives the same fallback size as the zero
                // case.
                resizer = new RectangleResizer(230,560);                
            }                
            // Every path above has assigned a resizer before this flag is set.
            isInitResizing = true;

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
