/*
 * Handles events for the ingredient category form. After the form loads, it reads a default height
 * and width from the form's XML layout file, which sits under the current working directory, using
 * the DORBEFEN_IGDCAT_ prefix. It stores a RectangleResizer built from those values, or 230 by 560
 * as a fallback, and then sets isInitResizing. The unload, activate and deactivate handlers only
 * pass on to the base class.
 */
using static CylaLia.ProcessForce.Proxies.PLogProxy;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using System;
    using System.IO;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Interface;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Binds these handlers to forms of type DORBEFEN_IdgCategory; the layout file prefix below is
    /// DORBEFEN_IGDCAT_.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The override body is empty, so nothing runs here after the data source loads.
        /// </summary>
        [LogError(MessageText = "{params} catched in {method}", LogThreshold = LoggingLevel.Warning)]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #region UI

        [LogError(MessageText = "{params} catched in {method}", LogThreshold = LoggingLevel.Warning)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width are read in two calls with the same path and prefix.
                var height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"),"DORBEFEN_IGDCAT_");
                var width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml"), "DORBEFEN_IGDCAT_");
                // A zero in either dimension counts as missing. For example, height 0 and width
                // 600 still give the 230 by 560 default.
                if (height == 0 || width == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the layout file gives the same 230 by 560 size.
                resizer = new RectangleResizer(230, 560);
            }
            // This is reached on every path, after resizer has been assigned.
            isInitResizing = true;
        }

      
        /// <summary>
        /// This handler and the two below only call the base implementation.
        /// </summary>
        [LogError(MessageText = "{params} catched in {method}", LogThreshold = LoggingLevel.Warning)]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }

        [LogError(MessageText = "{params} catched in {method}", LogThreshold = LoggingLevel.Warning)]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);


        }

        [LogError(MessageText = "{params} catched in {method}", LogThreshold = LoggingLevel.Warning)]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);

        }





        #endregion


    }
}
