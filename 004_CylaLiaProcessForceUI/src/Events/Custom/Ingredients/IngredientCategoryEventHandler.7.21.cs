/*
 * Declares an item-event handler, tagged with an EnableEvent attribute, whose five overridden
 * callbacks for data delete, data load, picker click, grid sort and item press all have empty
 * bodies, so each does nothing when called.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent comes by ref, yet none of these overrides reads or changes it.
        /// </summary>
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
