/*
 * Handles events for the form type named in the attribute. Only form load does work: it reads a
 * default height and width for the "DORBEFEN_IGDCAT_" prefix from a form XML file under the
 * current directory, builds the resizer from them (falling back to 230 by 560), then sets the
 * init-resizing flag.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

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
			int defaultHeight = 0, defaultWidth = 0;
			try
			{
				defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
				defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
				// A zero from either read counts as missing, so both dimensions fall back
				// together. For example, height 400 with width 0 still gives 230 by 560.
				if (defaultHeight == 0 || defaultWidth == 0)
				{
					resizer = new RectangleResizer(230,560);
				}
				else
				{
					resizer = new RectangleResizer(defaultHeight, defaultWidth);
				}
			}
			catch (Exception)
			{
				// Any exception from the reads, such as a missing XML file, ends in the same
				// fallback, so the resizer is assigned on every path.
				resizer = new RectangleResizer(230, 560);
			}
			// Reached after both the try and the catch, so the flag is set only once a resizer
			// exists.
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
