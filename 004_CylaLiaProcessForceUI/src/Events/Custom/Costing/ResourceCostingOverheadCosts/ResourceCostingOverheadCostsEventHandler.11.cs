/*
 * Mirrors the item costing handler for forms of type DORBEFEN_RCTOverCst. A click on item "1"
 * passes the current form to ResourceOverheadCostsManager.UpdateResourceCostingForm before the
 * click is processed.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ResourceCostingOverheadCostsEventHandler()
        { }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1") //Liczenie kosztów narzutowychs
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
                }
                finally
                {
                    // Released in finally so the COM reference to the form is freed even if the
                    // resource update throws.
                    Memory.ReleaseComObject(form);
                }
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Same form type string as the EnableEvent attribute above.
            return itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
        }
    }

}
