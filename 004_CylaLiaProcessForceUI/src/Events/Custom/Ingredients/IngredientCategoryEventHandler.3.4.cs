using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Events are enabled only for the DORBEFEN_IdgCategory form type, so these overrides do not
    /// affect other forms.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]

    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Setting BubbleEvent to true lets the event continue to default handling; each
            // override below does the same for its event.
            BubbleEvent = true;
        }
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            BubbleEvent = true;
        }
    }
}
