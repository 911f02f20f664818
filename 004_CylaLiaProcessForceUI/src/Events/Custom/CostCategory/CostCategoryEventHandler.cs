/*
 * Handles events for forms of type CT_PC_OCCT: a form is put into add mode as it loads, and when
 * its status changes on a visible form, item 4 is clicked if it is enabled.
 */
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Handlers;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Document;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Keeps the loading form in the shared oForm field before switching its mode.
            oForm = itemEvent.CurrentForm;
            oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // A local variable that is separate from the oForm field set during load.
            Form oForm = menuEvent.CurrentForm;
            if (oForm.Visible && oForm.Items.Item("4").Enabled)
                oForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is case-sensitive, so only the exact type string matches.
            return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
        }

    }
}
