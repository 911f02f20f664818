/*
 * Handles item events on forms of type DORBEFEN_RCTOverCst. Before item "1" is clicked, the form
 * is handed to ResourceOverheadCostsManager.UpdateResourceCostingForm and its COM reference is
 * then released.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Datatypes;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ResourceCostingOverheadCostsEventHandler()
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                // Only the item with UID "1" triggers the update. Clicks on other items pass
                // through unchanged.
                if (itemEvent.ItemUID == "1")
                {
                    var currentForm = itemEvent.CurrentForm;
                    try
                    {
                        ResourceOverheadCostsManager.UpdateResourceCostingForm(currentForm);
                    }
                    finally
                    {
                        // The release sits in finally, so the COM reference is freed even when the
                        // update throws.
                        Memory.ReleaseComObject(currentForm);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches the form type named in the EnableEvent attribute. Any other form type
            // returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
        }
    }
}
