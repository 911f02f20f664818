/*
 * Handles SAP Business One UI events for forms of type "CT_PC_OLGR". Before load, the form is put
 * into add mode unless it is in view mode. On a status change, item "4" is clicked when it can be.
 * HandleEvent filters events by form type, and SetForm fetches forms through the shared
 * application connection.
 */
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.Forms;
using System;
using CylaLia.ProcessForce.Application;
using ProcessForce;
namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    /// <summary>
    /// The form type named here is the same string HandleEvent compares against.
    /// </summary>
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Keeps the form in the inherited oForm field before its mode is changed.
                oForm = SetForm(FormUID);
                // View mode is left untouched; any other mode, for example find mode, is switched
                // to add mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_ADD_MODE;
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;
                // The click only happens when the form is visible and item "4" is enabled.
                if (form.Visible == true && form.Items.Item("4").Enabled == true)
                {
                    form.Items.Item("4").Click();
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception er)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String.Equals is case-sensitive here, so only the exact type string is handled.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }
        private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
