using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Events for the form type "DORBEFEN_IdgCategory" are routed to this handler; every override here
    /// only forwards to the base handling, so it is the place to add form-specific checks.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Runs before a new record is added; itemEvent is passed by ref, so changes made before
        /// the base call reach the standard handling.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }
    }
}
