/*
 * Before a click on item "1" of form type DORBEFEN_ITCOverCst is processed, the current form is
 * passed to OverheadCostsManager.UpdateItemCostingForm. HandleEvent limits this handler to that
 * form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Protection.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ItemCostingOverheadCostsEventHandler() : base()
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The base handler runs first, before the item costing update.
            base.OnClickBefore(FormUID, ref itemEvent);
            if (itemEvent.ItemUID == "1")
            {
                Form srcForm = itemEvent.CurrentForm;
                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(srcForm);
                }
                finally
                {
                    // The form's COM reference is released even when the update throws.
                    Memory.ReleaseComObject(srcForm);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not passed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
    }
}
