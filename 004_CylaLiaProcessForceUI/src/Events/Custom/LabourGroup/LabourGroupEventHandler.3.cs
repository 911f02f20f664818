/*
 * Handles SAP Business One UI events for the "CT_PC_OLGR" form type: HandleEvent filters incoming
 * item events to that type, the form is put into add mode before it loads unless it is in view
 * mode, and a status change clicks item "4" when it can. Forms are looked up by UID through the
 * shared ConnectionHolder.Application.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupEventHandler : ApplicationItemEvent
    {

        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = SetForm(FormUID);
                // View mode is left as is, so a read-only form is not made editable.
                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
            }
            catch (Exception)
            {

                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // This local hides oForm, so the form stored by OnFormLoadBefore is not used here.
                var oForm = menuEvent.CurrentForm;
                // Clicking only a visible form with item "4" enabled avoids acting on a hidden
                // form or a disabled button.
                if (oForm.Visible)
                    if (oForm.Items.Item("4").Enabled)
                        oForm.Items.Item("4").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {

                throw;
            }
        }
        #region Event's Action
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Equals is an ordinal, case-sensitive match; a null FormTypeEx throws here and is
                // rethrown.
                return itemEvent.FormTypeEx.Equals("CT_PC_OLGR");
            }
            catch (Exception)
            {

                throw;
            }
        }
        #endregion





        #region Functions
        private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
        #endregion
    }
}
