/*
 * Hides the production order form before it loads when standard production is disabled for the
 * current user. ProductionOrderDataEventHandler does the same check after the data loads, then
 * opens the manufacturing document and closes this form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Queries;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent(Forms.SBO_ProductionOrder)]
    internal class ProductionOrderEventHanlder : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var isEnabled = Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature);
            if (!isEnabled)
            {
                // Both visibility properties are set to false so the form is hidden.
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.VisibleEx = false;
                return;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == Forms.SBO_ProductionOrder;
        }
    }
}
