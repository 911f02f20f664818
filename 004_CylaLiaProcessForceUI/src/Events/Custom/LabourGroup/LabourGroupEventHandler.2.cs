/*
 * Reacts to events of forms of type "CT_PC_OLGR": before a form loads it is switched to add mode
 * unless it is in view mode, and on a status change item "4" is clicked when the form is visible
 * and that item is enabled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = SetForm(FormUID);
            // View mode is kept as it is; any other mode becomes add mode.
            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                oForm.Mode = BoFormMode.fm_ADD_MODE;
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            if (form.Visible && (form.Items.Item("4").Enabled))
            {
                form.Items.Item("4").Click();
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            // string.Equals compares ordinally and case-sensitively, so any other form type
            // returns false.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }
        private Form SetForm(string formUID)
        {
            // Looks the open form up by its unique ID through the shared application held by
            // ConnectionHolder.
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
