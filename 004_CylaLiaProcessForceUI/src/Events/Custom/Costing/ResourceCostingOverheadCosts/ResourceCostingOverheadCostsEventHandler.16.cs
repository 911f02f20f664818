/*
 * Handles item events for the form type "DORBEFEN_RCTOverCst". A click on item "1" hands the
 * current form to ResourceOverheadCostsManager.UpdateResourceCostingForm, after which the form's
 * COM reference is released.
 */
using CylaLia.ProcessForce.Tools.OverheadCosts;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    [PFLogTrace(Level = LogLevel.Debug)]
    [PFLogException(Level = LogLevel.Warning)]
    internal class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ResourceCostingOverheadCostsEventHandler()
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1") // click on OK
            {
                Form form = null;
                try
                {
                    form = itemEvent.CurrentForm;
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(form);
                }
                finally
                {
                    // Runs even when the update throws. The form is still null here if reading
                    // CurrentForm itself failed.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact string match, so only events whose FormTypeEx is precisely this value reach
            // OnClickBefore.
            return itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
        }
    }
}
