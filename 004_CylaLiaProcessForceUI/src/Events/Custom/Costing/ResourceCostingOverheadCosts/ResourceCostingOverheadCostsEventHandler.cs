/*
 * Before a click on item "1" of the resource costing overhead costs form, passes that form to
 * ResourceOverheadCostsManager.UpdateResourceCostingForm. HandleEvent limits the handler to events
 * whose FormTypeEx matches the form type in EnableEvent.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler: ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "1")
            {
                Form resourceOverheadCostsForm = itemEvent.CurrentForm;
                try
                {
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(resourceOverheadCostsForm);
                }
                finally
                {
                    // Releasing in finally frees the form's COM reference even when the update
                    // throws.
                    Memory.ReleaseComObject(resourceOverheadCostsForm);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool correctEventType = itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
            return correctEventType;
        }
    }
}
