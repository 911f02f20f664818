/*
 * Before a click on item "1" of the resource costing overhead costs form is processed, passes that
 * form to ResourceOverheadCostsManager.UpdateResourceCostingForm; clicks on other items return at
 * once. HandleEvent limits this to form type "DORBEFEN_RCTOverCst", and the form COM object is
 * released in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID != "1")
                return;

            var form = itemEvent.CurrentForm;
            try
            {
                ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
        }
    }
}
