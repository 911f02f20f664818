/*
 * Handles item events for the DORBEFEN_IdgCategory form. After a grid sort it runs the base
 * handling and then ClearMatrixSorting, and it accepts an event only when the event's form type
 * matches.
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
            base.OnGridSortAfter(FormUID, ref itemEvent);
            ClearMatrixSorting(ref itemEvent);
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEveryEvent(FormUID, ref itemEvent);
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Plain == on strings is case-sensitive, so a form type that differs only in case does
            // not match.
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
