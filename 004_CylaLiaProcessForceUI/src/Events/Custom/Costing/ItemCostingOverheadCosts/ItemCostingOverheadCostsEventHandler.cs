/*
 * Before a click on item "1" of the item costing overhead costs form, passes that form to
 * OverheadCostsManager.UpdateItemCostingForm. HandleEvent limits the handler to events whose
 * FormTypeEx matches the form type in EnableEvent.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler: ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "1")
            {
                Form itemOverheadCostsForm = itemEvent.CurrentForm;
                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(itemOverheadCostsForm);
                }
                finally
                {
                    // The form's COM reference is released in finally, so it is freed even when
                    // the update throws.
                    Memory.ReleaseComObject(itemOverheadCostsForm);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool correctEventType = itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
            return correctEventType;
        }
    }
}
