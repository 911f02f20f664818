/*
 * On a click of item "1" in a form of type DORBEFEN_RCTOverCst, the current form is passed to
 * ResourceOverheadCostsManager.UpdateResourceCostingForm before the click is processed, and the
 * form's COM object is released afterwards.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    internal class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
                }
                finally
                {
                    // This runs in finally, so the COM reference is released even when the update
                    // throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
        }
    }
}
