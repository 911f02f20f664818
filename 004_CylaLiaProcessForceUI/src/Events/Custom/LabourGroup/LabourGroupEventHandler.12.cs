/*
 * Handles events for forms of type CT_PC_OLGR. Before a form loads it is put into add mode unless
 * it is in view mode, and on a status change item 4 is clicked when the form is visible and that
 * item is enabled. HandleEvent checks the form type to decide whether an event belongs here.
 */
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupEventHandler : ApplicationItemEvent
    {
        #region other methods for handling events related do Labours

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Looks up the form by its UID through the shared application connection and
                // stores it in oForm.
                oForm = SetForm(FormUID);
                // A form in view mode keeps that mode, so it is not switched to add mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_ADD_MODE;
                }
            }
            catch (ItemNotFoundException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                if (form.Visible && form.Items.Item("4").Enabled)
                {
                    form.Items.Item("4").Click(BoCellClickType.ct_Regular);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool BubbleEvent;

            // This is an exact, case-sensitive comparison, so any other form type yields false.
            var form = itemEvent.FormTypeEx.Equals("CT_PC_OLGR");

            BubbleEvent = form;

            return BubbleEvent;
        }

        private Form SetForm(string formUID)
        {
            return ConnectionHolder.Application.Forms.Item(formUID);
        }
    }
}
