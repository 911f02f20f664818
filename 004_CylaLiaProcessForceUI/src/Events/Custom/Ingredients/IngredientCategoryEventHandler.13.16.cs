using CylaLia.ProcessForce.UI.EventObjects.Custom.Ingredients;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Routes events only for forms of type "DORBEFEN_IdgCategory"; each handler builds a fresh event
    /// object for the firing form, so no state is kept between events.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Uses itemEvent.FormUID rather than the FormUID parameter, so the object always
            // targets the form carried by the event.
            new IngredientCategoryEventObject(itemEvent.FormUID).OnFormDataAddAfter();
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new IngredientCategoryEventObject(itemEvent.FormUID).OnFormDataUpdateAfter();
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new IngredientCategoryEventObject(itemEvent.FormUID).OnFormDataDeleteAfter();
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new IngredientCategoryEventObject(itemEvent.FormUID).OnFormDataLoadAfter();
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new IngredientCategoryEventObject(itemEvent.FormUID).OnPickerClickedAfter();
        }
    }
}
