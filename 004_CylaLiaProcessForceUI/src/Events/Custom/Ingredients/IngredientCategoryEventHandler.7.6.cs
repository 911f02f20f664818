using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute binds this handler to the "DORBEFEN_IdgCategory" form; the overrides below are
    /// empty, so they only register the events without changing their default behaviour.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
