using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for item events of the form identified by "DORBEFEN_IdgCategory"; every
    /// override below is an empty hook that runs after the event.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty bodies leave the event unchanged, so behaviour matches having no override.
        /// </summary>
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
