/*
 * Handles SAP Business One UI events for forms of type "CT_PC_OLGR". When such a form loads, it is
 * put into add mode unless it opens in view mode. When the form status changes, item "4" is
 * clicked if the form is visible and that item is enabled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupEventHandler : ApplicationItemEvent
    {
        #region Before

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = SetForm(FormUID);
            // View mode is left alone so read-only forms stay read-only; any other mode becomes
            // add mode.
            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                oForm.Mode = BoFormMode.fm_ADD_MODE;
            }
        }

        #endregion Before

        #region After

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            // Both checks must pass before the click, so a hidden form or a disabled item "4" is
            // skipped.
            if (form.Visible && form.Items.Item("4").Enabled) form.Items.Item("4").Click(BoCellClickType.ct_Regular);
        }

        #endregion After

        #region Other

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // A plain string Equals is case-sensitive, so only the exact type "CT_PC_OLGR" is
            // handled.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }

        #endregion Other
        private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
