/*
 * Handles lifecycle events for one form type, which the class attribute names. Most overrides only
 * pass the event to the base class. Form load also creates a resizer from default height and width
 * read from the form's XML definition. It falls back to 230 by 560 when the read fails or gives
 * zero, then runs the base load handling.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Passes the event straight to the base handler; any exception propagates unchanged.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int resizerHeight, resizerWidth;
                try
                {
                    // Both readings come from the same XML path relative to the current working
                    // directory and use the same prefix.
                    resizerHeight = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                    resizerWidth = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                    // A zero in either reading discards both, e.g. height 400 and width 0 still
                    // gives 230 by 560.
                    if (resizerHeight == 0 || resizerWidth == 0)
                    {
                        this.resizer = new RectangleResizer(230, 560);
                    }
                    else
                    {
                        this.resizer = new RectangleResizer(resizerHeight, resizerWidth);
                    }
                }
                catch (Exception)
                {
                    // Any exception from either reading gives the same fallback size, so a failed
                    // read does not abort the load.
                    this.resizer = new RectangleResizer(230, 560);

                }
                // Every branch sets the resizer before the base handler runs, and isInitResizing
                // is set only after that call returns.
                base.OnFormLoadAfter(FormUID, ref itemEvent);
                this.isInitResizing = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnFormUnLoadAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnFormActivateAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Like the other non-load overrides, this only forwards to the base handler.
        /// </summary>
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnFormDeactivateAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
