/*
 * Before a click on item "1" of the item costing overhead costs form is processed, passes that
 * form to OverheadCostsManager.UpdateItemCostingForm; clicks on other items return at once.
 * HandleEvent limits this to form type "DORBEFEN_ITCOverCst", and the form COM object is released
 * in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID != "1")
                return;

            var form = itemEvent.CurrentForm;
            try
            {
                OverheadCostsManager.UpdateItemCostingForm(form);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
    }
}
