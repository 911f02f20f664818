/*
 * Before the client handles a click on item "1" of the resource costing overhead costs form,
 * ResourceOverheadCostsManager updates that form. HandleEvent limits this handler to forms of type
 * DORBEFEN_RCTOverCst.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.ItemCostings;
using CylaLia.ProcessForce.Main;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCostingOverheadCosts
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_RCTOverCst")]
    class ResourceCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        [LogEvent]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                Form itemCostForm = itemEvent.CurrentForm;
                try
                {
                    ResourceOverheadCostsManager.UpdateResourceCostingForm(itemCostForm);
                }
                finally
                {
                    // The form's COM reference is released in finally, so it is freed even when
                    // the update throws.
                    Memory.ReleaseComObject(itemCostForm);
                }
            }
        }
        [LogEvent]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool createSelectionColumn = false;
            // The check matches the form type named in EnableEvent. Item events from any other
            // form type get false and are not handled here.
            createSelectionColumn = itemEvent.FormTypeEx == "DORBEFEN_RCTOverCst";

            return createSelectionColumn;
        }
    }
}
