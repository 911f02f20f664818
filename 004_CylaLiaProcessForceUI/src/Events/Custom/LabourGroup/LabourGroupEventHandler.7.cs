/*
 * Reacts to SAP Business One UI events for the "CT_PC_OLGR" form type. Before the form loads, it
 * resolves the form through the shared application connection and puts it into add mode unless it
 * is in view mode. On a status change it clicks item "4" when the form is visible and that item is
 * enabled.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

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
                // View mode is left as it is, and any other mode becomes add mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_ADD_MODE;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try {
                Form form = menuEvent.CurrentForm;
                if (form.Visible)
                {
                    if (form.Items.Item("4").Enabled)
                    {
                        form.Items.Item("4").Click(BoCellClickType.ct_Regular);
                    }
                }
            } catch (Exception ex) {
                throw;
            }
        }
        /// <summary>
        /// Intentionally does nothing for the remaining events.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }



      
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
               
                // String.Equals here is an ordinal, case-sensitive match, so only the exact form
                // type is handled.
                return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks the form up by UID in the shared application's form collection.
        /// </summary>
        private Form SetForm(string formUID)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUID);
            return form;
        }

    }
}
