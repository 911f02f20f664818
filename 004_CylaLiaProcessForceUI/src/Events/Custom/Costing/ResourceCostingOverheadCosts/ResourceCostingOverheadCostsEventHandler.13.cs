/*
 * Recalculates the resource costing overhead form when its calculate button is clicked.
 * HandleEvent accepts only forms of type OverheadCostsManager.FormTypeExResource, and
 * OnClickBefore then filters by button ID.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;
using System;
using static CylaLia.ProcessForce.UI.Events.LogHandlerExtreme;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    internal class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ResourceCostingOverheadCostsEventHandler(){}

        [Extreme]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The button ID is the same constant the item costing handler uses; the form type
            // check tells the two apart.
            if (itemEvent.ItemUID == OverheadCostsManager.CalculateCostingButton)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Any other clicked item is ignored.
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
                }
                finally
                {
                    // Released in finally so the form reference is freed even if the update
                    // throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        [Extreme]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == OverheadCostsManager.FormTypeExResource;
        }
    }
}
