/*
 * Handles after-the-fact events for one form. Each override builds an IngredientCategoryForm from
 * the form UID and event, runs the matching base handler while that object exists, and then
 * disposes it.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Foundation.DI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// EnableEvent takes the identifier that this handler is bound to. Only the five after-events
    /// below are overridden, so other events fall through to ApplicationItemEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region public overrides
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The using block disposes the wrapper even when the base call throws, so no wrapper
            // outlives the event it was built for.
            using (new IngredientCategoryForm(FormUID, itemEvent))
                base.OnFormCloseAfter(FormUID, ref itemEvent);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (new IngredientCategoryForm(FormUID, itemEvent))
                base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (new IngredientCategoryForm(FormUID, itemEvent))
                base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (new IngredientCategoryForm(FormUID, itemEvent))
                base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// itemEvent is passed by ref down to base, so any change the base handler makes to it
        /// reaches the caller.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (new IngredientCategoryForm(FormUID, itemEvent))
                base.OnPrintAfter(FormUID, ref itemEvent);
        }
        #endregion
    }
}
