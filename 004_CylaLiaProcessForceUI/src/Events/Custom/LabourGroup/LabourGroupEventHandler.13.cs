/*
 * Reacts to SAP Business One UI events for forms of type "CT_PC_OLGR". When such a form loads, it
 * is put into add mode unless it is in view mode. When the form status changes, item "4" is
 * clicked if the form is visible and that item is enabled. HandleEvent decides which item events
 * reach this handler.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = SetForm(FormUID);
                // A form already in view mode keeps it; any other mode is replaced by add mode
                // before loading completes.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_ADD_MODE;
                }
            }
            catch(Exception e)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                Form oForm = menuEvent.CurrentForm;
                // The click on item "4" is only issued when the form is shown and that item is
                // enabled.
                if (!oForm.Visible || !oForm.Items.Item("4").Enabled)
                {
                    return;
                }
                oForm.Items.Item("4").Click();
            }
            catch
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                return;
            }
            catch(Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is exact and case-sensitive, so only this one form type is routed
            // here.
            return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
        }

        private Form SetForm(string formUID)
        {
            // Looks up the open form by its unique ID through the shared application connection.
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
