/*
 * Overrides five "before" hooks (key-down, menu highlight, print, print data and report editing),
 * and each passes the same form ID and event straight to the base class, so behaviour matches the
 * base.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Passing itemEvent by ref lets any change the base makes to the event reach the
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
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }

    }
}
