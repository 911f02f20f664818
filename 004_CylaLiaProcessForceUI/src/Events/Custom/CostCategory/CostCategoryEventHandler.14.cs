/*
 * Opens forms of type CT_PC_OCCT in add mode and, when the form's status changes, clicks item 4 if
 * the form is visible and that item is enabled.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory;

[EnableEvent("CT_PC_OCCT")]
internal class CostCategoryEventHandler : ApplicationItemEvent
{
    public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
        oForm = itemEvent.CurrentForm;
        oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
    }

    public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
    {
        try
        {
            var oForm = menuEvent.CurrentForm;
            // If the form is hidden or item 4 is disabled, nothing is clicked.
            if (oForm.Visible && oForm.Items.Item("4").Enabled)
            {
                oForm.Items.Item("4").Click();
            }
        }
        catch ( Exception ) { throw; }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
        // Case-sensitive ordinal match on the exact form type, so only CT_PC_OCCT forms are
        // handled.
        return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
    }
}
