/*
 * Handles SAP Business One UI events for forms of type "CT_PC_OLGR", since HandleEvent accepts
 * only that form type. A form that does not open in view mode is switched to add mode before it
 * loads. When a form's status changes while it is visible, item "4" is clicked if it is enabled.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using IBusinessObject = CylaLia.Core.IBusinessObject;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupEventHandler : ApplicationItemEvent
    {
		[Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = SetForm(FormUID);
            // View mode is left as it is, so only other modes become add mode.
            if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                oForm.Mode = BoFormMode.fm_ADD_MODE;
            }
        }

        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            if (form.Visible && form.Items.Item("4").Enabled)
            {
                form.Items.Item("4").Click();
            }
        }
        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // string.Equals compares ordinally and case-sensitively, so only the exact type string
            // matches.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
           
        }

        private Form SetForm(string formUID)
        {
            // Looks up the open form by its unique ID through the shared application connection.
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
