/*
 * Handles item events for the form type "DORBEFEN_ITCOverCst". HandleEvent accepts only that form
 * type, and OnClickBefore acts only when item "1" is clicked. In that case it passes the current
 * form to OverheadCostsManager.UpdateItemCostingForm and then releases the form's COM reference.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.UDO.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using View.Costing_Forms.CloseCostCenterView;
using ComboBox = SAPbouiCOM.ComboBox;
using Form = SAPbouiCOM.Form;
using Item = SAPbouiCOM.Item;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCostingOverheadCosts
{
    [EnableEvent("DORBEFEN_ITCOverCst")]
    [PFLogTrace(Level=LogLevel.Debug )]
    [PFLogException(Level = LogLevel.Warning )]

    internal class ItemCostingOverheadCostsEventHandler : ApplicationItemEvent
    {
        public ItemCostingOverheadCostsEventHandler()
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1") // click on OK
            {
                // Form starts as null so that the finally block has a defined value to release
                // even if reading CurrentForm throws.
                Form form = null;
                try
                {
                    form = itemEvent.CurrentForm;
                    OverheadCostsManager.UpdateItemCostingForm(form);
                }
                finally
                {
                    // Runs whether or not the update throws, so the reference taken from
                    // CurrentForm is released on every path.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The match is an exact, case-sensitive string comparison, so events from any other
            // form type are left to other handlers.
            return itemEvent.FormTypeEx == "DORBEFEN_ITCOverCst";
        }
    }
}
