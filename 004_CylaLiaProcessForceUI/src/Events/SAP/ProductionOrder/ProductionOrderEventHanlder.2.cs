/*
 * Before form type "65211" loads, hides it when a settings query for the current company user's
 * signature returns false. Only item events from that form type are handled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderEventHanlder : ApplicationItemEvent
    {
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels(
                string.Empty,
                CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty).UserSignature))
            {
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.VisibleEx = false;
                // Returns at once once the form is hidden.
                return;
            }
        }


        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches the form type given to EnableEvent above.
            return itemEvent.FormTypeEx == "65211";
        }
    }
}
