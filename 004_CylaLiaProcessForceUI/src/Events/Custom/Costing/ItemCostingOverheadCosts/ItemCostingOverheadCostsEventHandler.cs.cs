/*
 * Before a click on item "1" is processed in a form of type "DORBEFEN_ITCOverCst", the form is
 * passed to OverheadCostsManager.UpdateItemCostingForm. HandleEvent limits this handler to that
 * form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.SupportedTypes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Api.Extensions;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SapB1APIWrapper.Collections;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    internal class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    OverheadCostsManager.UpdateItemCostingForm(form);
                }
                finally
                {
                    // Runs in finally, so the form's COM reference is released even when the
                    // update throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from other form types get false here.
            var result = itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
            return result;
        }
    }
}
