/*
 * Handles item events for the form named in the EnableEvent attribute; each of its five
 * after-event overrides has an empty body and does not call the base implementation, so none of
 * them runs any code here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
