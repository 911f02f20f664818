/*
 * Declares an item-event handler marked with EnableEvent; each of its five overridden "Before"
 * callbacks has an empty body, so none acts on the event it receives.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so no base-class handling for these five events runs
        /// through this class.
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
