/*
 * Handles SAP Business One events for forms of type CT_PC_OLGR. Before a form loads, it is fetched
 * by UID and switched to add mode unless it is in view mode. On a status change, item 4 gets a
 * regular click when the form is visible and the item is enabled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = SetForm(FormUID);

            // A form opened in view mode keeps that mode; any other mode becomes add mode.
            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                oForm.Mode = BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form oForm = menuEvent.CurrentForm;
            if (oForm.Visible)
            {
                if (oForm.Items.Item("4").Enabled)
                {
                    oForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
                }
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose form type matches exactly, case-sensitively, are handled.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }

        private Form SetForm(String formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
