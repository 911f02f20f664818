/*
 * Before a click on item "1" of a DORBEFEN_ITCOverCst form is processed, the current form is
 * passed to OverheadCostsManager.UpdateItemCostingForm. The COM form reference is then released.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.NET.API.Models;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{

    /// <summary>
    /// Only forms of type DORBEFEN_ITCOverCst reach this handler; HandleEvent repeats the same check.
    /// </summary>
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ItemCostingOverheadCostsEventHandler()
        {

        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // Clicks on any other item pass through untouched.
            if (itemEvent.ItemUID == "1")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(form);
                }
                finally
                {
                    // Releasing in finally frees the COM reference even when the update throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {        
            // Returning false for any other form type keeps this handler from acting on that
            // event.
            return (itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst");
        }
    }
}
