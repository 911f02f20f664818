using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Subscribes this handler to events of the form type "DORBEFEN_IdgCategory"; each override is
    /// left empty, so the screen runs only the base behaviour after these events.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        /// <summary>
        /// Empty override: after-event hooks run once the action is done, so they cannot cancel it.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
