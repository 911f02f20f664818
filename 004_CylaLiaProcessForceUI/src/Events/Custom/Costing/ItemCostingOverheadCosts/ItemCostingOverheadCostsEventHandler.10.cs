/*
 * Before a click on the item with ID "1" in the form type matched by HandleEvent, passes the
 * current form to the overhead costs manager to update, then releases the form's COM reference.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(form);
                }
                finally
                {
                    // This runs in finally, so the COM reference is released even when the update
                    // throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
    }
}
