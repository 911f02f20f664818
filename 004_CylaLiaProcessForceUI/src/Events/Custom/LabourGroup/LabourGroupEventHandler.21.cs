/*
 * Handles item events for forms of type CT_PC_OLGR. On load it stores the form in oForm and
 * switches it to add mode. On a status change it clicks item "4" when that item can take the
 * click.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [CatchException, EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = SetForm(FormUID);
            // View mode is kept as it is. Any other mode becomes add mode.
            if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var oForm = menuEvent.CurrentForm;
            // The click only runs when the form is visible and item "4" is enabled.
            if (oForm.Visible && oForm.Items.Item("4").Enabled)
            {
                oForm.Items.Item("4").Click();
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }

        private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
