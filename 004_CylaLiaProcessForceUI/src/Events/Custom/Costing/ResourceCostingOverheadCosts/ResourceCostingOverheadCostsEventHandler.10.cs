/*
 * Works like the item costing handler, but for resource costing: before a click on item "1", it
 * hands the current form to the resource overhead costs manager, and HandleEvent limits it to the
 * matching form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;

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
                    // Because this is in finally, a failed update still frees the form's COM
                    // reference.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
        }
    }
}
