/*
 * Before a click on item "1" of a "DORBEFEN_RCTOverCst" form, has ResourceOverheadCostsManager
 * update the resource costing form, then releases the COM reference to that form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
                }
                finally
                {
                    // Released in finally, so the COM reference is freed even when the update
                    // throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Only forms of this exact type reach the click handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
    }
}
