/*
 * Routes item events for forms of type "DORBEFEN_IdgCategory"; the grid-sort-after and every-event
 * overrides only pass through to the base handler and add no behavior of their own.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEveryEvent(FormUID, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // C# string equality is ordinal and case-sensitive, so a form type that differs only
            // in letter case is rejected.
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
