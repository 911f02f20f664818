/*
 * Before a click on item "1" of a "DORBEFEN_ITCOverCst" form, passes that form to
 * OverheadCostsManager.UpdateItemCostingForm. HandleEvent limits events to that form type, and the
 * form's COM reference is released after the update whether or not it throws.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        #region Methods
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {                    
                // Clicks on any other item leave the form untouched.
                if (itemEvent.ItemUID == "1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        OverheadCostsManager.UpdateItemCostingForm(form);
                    }
                    finally
                    {
                        // Released in finally so that the COM reference is not kept when the
                        // update throws.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so failures still reach the caller.
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {      
            // Returns true only for events whose form type matches the EnableEvent string.
            return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
        #endregion
    }
}
