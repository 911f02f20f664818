/*
 * Before a click on item "1" of a form whose FormTypeEx is "DORBEFEN_ITCOverCst", hands that form
 * to OverheadCostsManager.UpdateItemCostingForm, then releases the form's COM reference.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using static PostSharp.Patterns.Diagnostics.FormattedMessageBuilder;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude = true)]
        public ItemCostingOverheadCostsEventHandler()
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
                    OverheadCostsManager.UpdateItemCostingForm(itemForm);
                }
                finally
                {
                    // The reference from CurrentForm is released in finally, so a failed update
                    // does not leave it held.
                    Memory.ReleaseComObject(itemForm);
                }
            }
        }

        [Log()]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of this one type.
            return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
    }
}
