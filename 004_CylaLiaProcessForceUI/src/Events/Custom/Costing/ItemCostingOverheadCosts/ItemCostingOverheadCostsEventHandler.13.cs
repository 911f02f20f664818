/*
 * Recalculates the item costing overhead form when its calculate button is clicked. HandleEvent
 * limits this handler to forms of type OverheadCostsManager.FormTypeEx, and OnClickBefore then
 * filters by button ID.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;
using System;
using static CylaLia.ProcessForce.UI.Events.LogHandlerExtreme;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    internal class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ItemCostingOverheadCostsEventHandler() { }

        [Extreme]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clicks on any other item of the form are ignored.
            if (itemEvent.ItemUID == OverheadCostsManager.CalculateCostingButton)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(form);
                }
                finally
                {
                    // The COM reference to the form is released even if the update throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        [Extreme]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of this type reach OnClickBefore.
            return itemEvent.FormTypeEx == OverheadCostsManager.FormTypeEx;
        }
    }
}
