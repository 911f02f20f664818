/*
 * Before a click on item "1" of a form of type DORBEFEN_ITCOverCst, passes that form to
 * OverheadCostsManager.UpdateItemCostingForm and then releases the form's COM reference.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.Tools.OverheadCosts;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ItemCostingOverheadCostsEventHandler()
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID=="1")
            {
                var form=itemEvent.CurrentForm;
                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(form);
                }
                finally
                {
                    // Runs in finally so the COM form reference is released even when the update
                    // throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the form type also named in the EnableEvent attribute above.
            return (itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst");
        }
    }
}
