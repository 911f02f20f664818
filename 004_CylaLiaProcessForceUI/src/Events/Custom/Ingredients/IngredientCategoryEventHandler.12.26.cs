using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the DORBEFEN_IdgCategory table's events; each override below only sets
    /// BubbleEvent to true, except OnEditReportAfter, which leaves it unchanged.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect records each call to these handlers.
        /// </summary>
        [Log]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // True lets the event continue to further handlers.
            BubbleEvent = true;
        }

        [Log]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }

        [Log]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }

        [Log]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }
    }
}
