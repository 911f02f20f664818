/*
 * Before a click on item "1" of a "DORBEFEN_ITCOverCst" form, it passes the current form to
 * OverheadCostsManager.UpdateItemCostingForm and then releases the form's COM reference.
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
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    // Declared outside the try so the finally block can reach it.
                    Form form = null;
                    try
                    {
                        form = itemEvent.CurrentForm;
                        OverheadCostsManager.UpdateItemCostingForm(form);
                    }
                    finally
                    {
                        // Runs whether or not the update throws, so the COM reference to the form
                        // is always released.
                        Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
           // Returns true only for events whose form type matches the one named in the attribute.
           return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
    }
}
