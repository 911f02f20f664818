/*
 * Mirrors the item costing handler for resource costing: before a click on item "1" of a
 * DORBEFEN_RCTOverCst form, it passes the form to
 * ResourceOverheadCostsManager.UpdateResourceCostingForm and releases it afterwards.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.Tools.OverheadCosts;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ResourceCostingOverheadCostsEventHandler()
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clicks on any other item pass through without touching the form.
            if(itemEvent.ItemUID == "1")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
                }
                finally
                {
                    // The finally block frees the COM form object whether or not the update
                    // succeeds.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Must match the EnableEvent form type for the click handler to apply.
            return (itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst");
        }
    }
}
