/*
 * Handles events for forms of type "CT_PC_OCCT", opening them in add mode on load and clicking
 * item "4" when their status changes.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = itemEvent.CurrentForm;
            // The mode is set before the form finishes loading, so it opens in add mode.
            oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form oForm = menuEvent.CurrentForm;
            // The click is skipped while the form is hidden or item "4" is disabled.
            if (oForm.Visible && oForm.Items.Item("4").Enabled == true)
                oForm.Items.Item("4").Click();
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This is an exact, case-sensitive match on FormTypeEx.
            return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
