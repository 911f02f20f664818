using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Claims events only for forms of type DORBEFEN_IdgCategory; the overrides below add nothing and
    /// defer to the base handler.
    /// </summary>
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
            // Exact, case-sensitive match on the form type; any other form type is left unhandled.
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
