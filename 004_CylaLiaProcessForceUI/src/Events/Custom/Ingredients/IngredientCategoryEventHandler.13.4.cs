using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_IdgCategory" form; every override below is empty, so
    /// the after-events for add, update, delete, load and picker currently change nothing.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
