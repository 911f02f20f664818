using CylaLia.ProcessForce.API.Globals;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.CustomEvents;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; the overrides below replace the
    /// base handling with empty bodies.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Close, resize, key press, menu highlight and print after-events are all ignored for this
        /// form.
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
