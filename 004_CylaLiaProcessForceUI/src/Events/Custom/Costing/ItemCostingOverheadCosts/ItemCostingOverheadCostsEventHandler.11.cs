/*
 * Handles item events for forms of type DORBEFEN_ITCOverCst. When item "1" is clicked, the current
 * form goes to OverheadCostsManager.UpdateItemCostingForm before the click is processed, and
 * HandleEvent limits handling to that form type.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ItemCostingOverheadCostsEventHandler()
        { }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1") //Liczenie kosztów narzutowychs
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(form);
                }
                finally
                {
                    // Released in finally so the COM reference to the form is freed even when the
                    // update throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Compares against the same form type string as the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
    }
}
