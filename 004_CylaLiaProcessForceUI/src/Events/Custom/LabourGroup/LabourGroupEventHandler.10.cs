/*
 * Handles SAP Business One UI events for forms of type "CT_PC_OLGR". Before such a form loads, it
 * switches the form into add mode unless the form is in view mode. After a status change, it
 * clicks item "4" on the current form when the form is visible and that item is enabled.
 * HandleEvent returns true only for events from that form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only OnFormLoadBefore sets this field. OnFormStatusChanged reads its form from the menu
        /// event instead.
        /// </summary>
        private SAPbouiCOM.Form oForm;

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = SetForm(FormUID);
                // A form opened in view mode keeps that mode, so it stays read-only rather than
                // being forced into add mode.
                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                }
            }
            catch (Exception exception)
            {
                throw;
            }

            return;
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var oForm = menuEvent.CurrentForm;

                // Both checks must pass, so item "4" is clicked only on a shown form where it is
                // enabled.
                if (oForm.Visible && oForm.Items.Item("4").Enabled)
                {
                    oForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
            return;
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                return;
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {

                return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
            }
            catch (Exception exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Looks up the form by its UID in the Forms collection of the shared application
        /// connection.
        /// </summary>
        private SAPbouiCOM.Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
