/*
 * Handles item and menu events for forms whose type is "CT_PC_OLGR": it opens each loaded form in
 * add mode unless it is in view mode, and clicks item "4" on status changes.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;

    [LogTransaction, LogInstance]
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = SetForm(FormUID);

            // A form opened in view mode keeps that mode; any other mode is switched to add mode
            // before loading continues.
            if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
            }
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form coForm = menuEvent.CurrentForm;
            if (coForm.Visible)
            {
                // Clicking a disabled item is skipped, so the click happens only when the form is
                // visible and item "4" is enabled.
                if (coForm.Items.Item("4").Enabled)
                    coForm.Items.Item("4").Click();
            }
        }
        [LogTransaction, LogException]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [LogTransaction, LogException]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The match is an exact, case-sensitive comparison, so any other form type is left to
            // other handlers.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }
        private SAPbouiCOM.Form SetForm(string formUID)
        {
            // Looks the form up by its unique ID in the shared application connection.
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
