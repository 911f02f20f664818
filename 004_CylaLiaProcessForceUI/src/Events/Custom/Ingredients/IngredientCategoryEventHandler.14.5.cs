/*
 * Handles item events for forms of type "DORBEFEN_IdgCategory". The sort-after and every-event
 * overrides only pass through to the base class, and HandleEvent accepts an event by its form type
 * alone.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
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
            // The string comparison is exact and case-sensitive, so any other form type, null
            // included, gives false.
            bool handle = itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";

            return handle;
        }
    }
}
