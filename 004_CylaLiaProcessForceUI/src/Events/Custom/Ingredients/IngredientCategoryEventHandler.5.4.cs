using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the "DORBEFEN_IdgCategory" form type, so the overrides below apply to
    /// that screen's events only.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The empty Before overrides leave these events on that screen unchanged.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
