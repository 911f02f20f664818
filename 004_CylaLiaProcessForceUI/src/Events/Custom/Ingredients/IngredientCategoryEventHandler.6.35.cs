using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the DORBEFEN_IdgCategory table, so these overrides run only for forms of
    /// that table.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every override below is empty and leaves itemEvent unchanged, so no before-event is
        /// cancelled or altered.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
