using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute ties this handler to the form type "DORBEFEN_IdgCategory"; the overrides below
    /// are all empty, so the form keeps its standard behaviour after each event.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
