/*
 * Handles events for forms of type CT_PC_OCCT, putting each form into add mode when it loads and
 * clicking item 4 when its status changes.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Extensions;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = itemEvent.CurrentForm;
            oForm.Mode = BoFormMode.fm_ADD_MODE;
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form oForm;
            oForm = menuEvent.CurrentForm;
            // The click happens only when the form is visible and item 4 is enabled.
            if ((oForm.Visible) && (oForm.Items.Item("4").Enabled == true))
            {
                oForm.Items.Item("4").Click();
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type return false.
            return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
