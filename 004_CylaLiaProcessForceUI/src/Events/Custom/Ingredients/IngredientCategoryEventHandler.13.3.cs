/*
 * Handles item events only for forms of type "DORBEFEN_IdgCategory", and takes no action on
 * grid-sort-after or every-event callbacks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type return false, so the handler answers only to the
            // form type named in its attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
