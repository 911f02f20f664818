/*
 * Handles events for forms of type CT_PC_OCCT: each form opens in add mode, and on a status change
 * a visible form has item "4" clicked.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.BasicInformation;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            // Set before loading, so the form starts ready for a new record.
            oForm.Mode = BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var oForm = menuEvent.CurrentForm;
            // The click is skipped while the form is hidden or item "4" is disabled.
            if (oForm.Visible && oForm.Items.Item("4").Enabled)
            {
                oForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Plain Equals compares ordinally and is case-sensitive.
            bool rv = itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
            return rv;
        }
    }
}
