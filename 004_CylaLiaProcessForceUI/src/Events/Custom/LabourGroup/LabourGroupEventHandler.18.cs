/*
 * Handles SAP Business One UI events for forms of type "CT_PC_OLGR". It accepts item events only
 * from that form type, puts a newly loaded form into add mode unless it is in view mode, and
 * clicks item "4" when the form status changes. Each handler rethrows any exception unchanged.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UDF;
using CylaLia.Core;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [Log]
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler:ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Looks up the live form by its UID through the shared application connection and
                // keeps it in oForm.
                oForm = SetForm(FormUID);
                // View mode is left alone so a read-only form is not made editable.
                if (this.oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    this.oForm.Mode = BoFormMode.fm_ADD_MODE;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form activeForm;

            try
            {
                activeForm = menuEvent.CurrentForm;
                // The click is skipped when the form is hidden or item "4" is disabled.
                if (activeForm.Visible && activeForm.Items.Item("4").Enabled)
                    activeForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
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
                // Events from every other form type return false.
                return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
