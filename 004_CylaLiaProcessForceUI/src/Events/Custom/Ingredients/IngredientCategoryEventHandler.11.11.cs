using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Extensions.DiapiExtensions.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Handles events only for forms of type "DORBEFEN_IdgCategory"; every handler below runs after
    /// the event, so each refill sees the form's state as that event left it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override makes the same call, so a change to how the lists are filled belongs in
        /// FillCustomDataTypes, not here.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataTypesHandler.Instance.FillCustomDataTypes(FormUID);
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataTypesHandler.Instance.FillCustomDataTypes(FormUID);
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataTypesHandler.Instance.FillCustomDataTypes(FormUID);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataTypesHandler.Instance.FillCustomDataTypes(FormUID);
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataTypesHandler.Instance.FillCustomDataTypes(FormUID);
        }
    }
}
