/*
 * Overrides five "before" item-event handlers from ApplicationItemEvent with empty bodies, so none
 * calls the base implementation and none changes the passed itemEvent.
 */
#region using

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

#endregion using

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Although itemEvent is passed by ref, this body and the four below never assign it, so
        /// callers see the same event back.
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
