using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the DORBEFEN_IdgCategory form; the overrides below replace the base
    /// handling of these events with no action.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [ExtremeAutomatic]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty override, so key presses on this form get no handling from the base class.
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
