/*
 * Receives five after-events (print, report edit, choose-from-list, right click and menu click)
 * for one form type. Each override passes its event unchanged to the ApplicationItemEvent base, so
 * the class adds no behaviour of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to form type "DORBEFEN_IdgCategory"; the key must match that
    /// form's type exactly or none of these overrides receive its events.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region OnPrintDataAfter
        /// <summary>
        /// itemEvent is passed by ref, so anything the base implementation assigns to it is seen by
        /// the caller that raised the event.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
        #endregion
        #region OnEditReportAfter
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }
        #endregion
        #region OnChooseFromListAfter
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }
        #endregion
        #region OnRightClickAfter
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }
        #endregion
        #region OnMenuClickAfter
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Code placed before this call runs ahead of the base handling; code placed after it
            // sees itemEvent as the base left it.
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }
        #endregion
    }
}
