/*
 * Overrides five pre-event callbacks for one form type, each only forwarding its arguments to the
 * base ApplicationItemEvent implementation, so behaviour matches the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_IdgCategory" form type; events raised by other forms
    /// never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to it is seen by the
            // caller.
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Code placed before this call would run ahead of the base handling; code after it
            // sees its result.
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }
    }
}
