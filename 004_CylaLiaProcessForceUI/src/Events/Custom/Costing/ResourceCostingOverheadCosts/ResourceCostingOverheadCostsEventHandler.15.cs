/*
 * Before a click on item "1" of a DORBEFEN_RCTOverCst form is processed, the current form is
 * passed to ResourceOverheadCostsManager.UpdateResourceCostingForm. The COM form reference is then
 * released.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Only forms of type DORBEFEN_RCTOverCst reach this handler; HandleEvent repeats the same check.
    /// </summary>
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ResourceCostingOverheadCostsEventHandler()
        {

        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // Clicks on any other item pass through untouched.
            if (itemEvent.ItemUID == "1")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
                }
                finally
                {
                    // The form is released in finally, so the COM reference is freed even if the
                    // update fails.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returning false for any other form type keeps this handler from acting on that
            // event.
            return (itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst");
        }
    }
}
