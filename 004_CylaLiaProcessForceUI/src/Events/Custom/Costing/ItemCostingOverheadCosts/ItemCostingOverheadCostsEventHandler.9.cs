/*
 * Updates the item costing overhead costs form by passing it to
 * OverheadCostsManager.UpdateItemCostingForm when item "1" is clicked. HandleEvent limits the
 * handler to forms of type DORBEFEN_ITCOverCst.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.ObjectBrowser;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(oForm);

                }
                finally
                {
                    // The form's COM object is released in finally, so it is freed even when the
                    // update throws.
                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
    }
}
