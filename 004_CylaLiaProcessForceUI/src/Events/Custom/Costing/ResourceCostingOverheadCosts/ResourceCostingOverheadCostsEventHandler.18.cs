/*
 * Mirrors the item-costing handler for form type DORBEFEN_RCTOverCst. When item "1" is clicked,
 * OnClickBefore sends the current form to ResourceOverheadCostsManager.UpdateResourceCostingForm,
 * and HandleEvent filters events to that form type.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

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
                    // The finally block frees the COM form reference whether or not the resource
                    // update succeeds.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This is an exact, case-sensitive match against the same string given in the
            // EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
        }
    }
}
