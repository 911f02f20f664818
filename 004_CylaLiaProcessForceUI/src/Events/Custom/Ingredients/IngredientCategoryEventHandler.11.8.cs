using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Only events for the DORBEFEN_IdgCategory screen reach this handler; every override below routes
    /// to the same AfterTask, so add, update, delete, load and picker clicks all get identical
    /// follow-up handling.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the add completes, so AfterTask sees the saved record.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            AfterTask(FormUID, ref itemEvent);
        }
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            AfterTask(FormUID, ref itemEvent);
        }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            AfterTask(FormUID, ref itemEvent);
        }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            AfterTask(FormUID, ref itemEvent);
        }
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            AfterTask(FormUID, ref itemEvent);
        }
        
    }
}
