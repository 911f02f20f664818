/*
 * Handles SAP Business One UI events for forms of type CT_PC_OLGR. When such a form loads, it is
 * switched into add mode unless it is in view mode. When its status changes, the form clicks item
 * "4" if the form is visible and that item is enabled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Looks up the form by its UID and stores it in the inherited oForm field.
                oForm = SetForm(FormUID);
                // View mode is kept, and every other mode is forced to add mode before the form
                // loads.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_ADD_MODE;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Takes the form from the menu event rather than from the inherited oForm set
                // during load.
                Form oForm = menuEvent.CurrentForm;
                // Item "4" is clicked only when the form is visible and the item is enabled;
                // otherwise nothing happens.
                if (oForm.Visible)
                    if (oForm.Items.Item("4").Enabled == true)
                        oForm.Items.Item("4").Click();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is exact and case-sensitive, and a null FormTypeEx throws, which
                // the catch rethrows.
                var isNameMatched = itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
                return isNameMatched;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private Form SetForm(string formUID)
        {
            // Resolves the UID against the open forms of the application held by the shared
            // connection.
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
