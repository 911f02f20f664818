/*
 * Before a click on item "1" of a form whose FormTypeEx is "DORBEFEN_RCTOverCst", hands that form
 * to ResourceOverheadCostsManager.UpdateResourceCostingForm, then releases the form's COM
 * reference.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using static PostSharp.Patterns.Diagnostics.FormattedMessageBuilder;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude = true)]
        public ResourceCostingOverheadCostsEventHandler()
        {
        }

        [Log()]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clicks on any other item of the form pass through untouched.
            if (itemEvent.ItemUID == "1")
            {
                var itemForm = itemEvent.CurrentForm;
                try
                {
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(itemForm);
                }
                finally
                {
                    // The reference from CurrentForm is released in finally, so it is freed
                    // whether or not the update succeeds.
                    Memory.ReleaseComObject(itemForm);
                }
            }
        }

        [Log()]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of this one type.
            return itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";
        }
    }
}
