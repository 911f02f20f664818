/*
 * Reacts to UI events on forms of type "CT_PC_OLGR": a loading form is put in add mode unless it
 * is in view mode, and a status change clicks item "4".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Looks up the open form by its UID through the shared application connection and
            // keeps it in oForm.
            oForm = SetForm(FormUID);
            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                oForm.Mode = BoFormMode.fm_ADD_MODE;
        }
        private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }


        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;

            // Hidden forms and forms whose item "4" is disabled are left as they are.
            if (form.Visible && form.Items.Item("4").Enabled)
                form.Items.Item("4").Click(BoCellClickType.ct_Regular);
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The form type must match exactly, including case, so events from any other form type
            // are not handled here.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }
    }
}
