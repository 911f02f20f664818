/*
 * Declares an item-event handler class, tagged with the EnableEvent attribute, that overrides five
 * before-event hooks (key-down, menu highlight, print, print data, report edit) with empty bodies
 * that never call their base implementations.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Each override here does nothing: itemEvent is passed by ref but never changed, and the
        /// inherited handling is skipped.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
