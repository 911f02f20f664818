using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgsObjects;
using CylaLia.Core.UI.Events.EventsControl;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; the overrides below take the
    /// after-events, and their bodies are empty.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty overrides leave these after-events with no extra action for this form.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
