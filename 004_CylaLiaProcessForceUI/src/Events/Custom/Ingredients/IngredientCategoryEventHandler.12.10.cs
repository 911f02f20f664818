/*
 * Registers an item-event handler for the DORBEFEN_IdgCategory form type; its sort and catch-all
 * callbacks are empty, so it only claims that form's events.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Ordinal, case-sensitive comparison on the extended form type.
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
