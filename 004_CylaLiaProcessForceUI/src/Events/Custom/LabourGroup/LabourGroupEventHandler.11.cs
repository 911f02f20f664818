/*
 * Handles SAP Business One UI events for forms of type CT_PC_OLGR. Before load, it looks up the
 * form by its UID and puts it in add mode unless it opens in view mode. On a status change, it
 * clicks item "4" when the form is visible and that item is enabled.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = SetForm(FormUID);
                // A form opened in view mode keeps that mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_ADD_MODE;
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;
                // Both checks must pass before the regular click is sent.
                if (form.Visible && form.Items.Item("4").Enabled)
                {
                    form.Items.Item("4").Click(BoCellClickType.ct_Regular);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception) { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The ordinal, case-sensitive comparison accepts only the exact string "CT_PC_OLGR".
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }
        /// <summary>
        /// Looks the form up among the connected application's open forms by its unique ID.
        /// </summary>
        private SAPbouiCOM.Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
