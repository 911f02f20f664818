/*
 * Refreshes a resource costing overhead form when its item "1" is clicked. HandleEvent limits this
 * handler to forms of type "DORBEFEN_RCTOverCst". OnClickBefore then passes the clicked form to
 * ResourceOverheadCostsManager.UpdateResourceCostingForm and releases the form's COM object.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ResourceCostingOverheadCostsEventHandler() : base()
        {
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // The update runs in the before-click phase, so its changes to the form
                        // are in place before the click is processed further.
                        ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
                    }
                    finally
                    {
                        // Releasing in finally frees the COM reference even when the update
                        // throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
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
            var isItemEventHandled = false;
            try
            {
                // The result depends only on the form type, so any item event on another form type
                // returns false.
                isItemEventHandled = itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
            }
            catch (Exception)
            {
                throw;
            }
            return isItemEventHandled;
        }
    }
}
