/*
 * Handles SAP Business One data events for the shift form. Before an add or update, a shift
 * document is created through the UDO factory, filled from the form, and its before-add or
 * before-update check decides whether the event goes on. After a record loads, the document is
 * read from the form, written back to it, and the form is returned to OK mode. HandleEvent decides
 * which forms these overrides act on.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using Form = SAPbouiCOM.Form;


namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
   

    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // Each event builds a new shift document and fills it from the form's current
                // values, so the check runs on what is on screen, not on stored data.
                var shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_SHIFT) as IShift;
                (shift as UIUDOBean).LoadFromForm(form);

                try
                {
                    // The result of the before-add check becomes the bubble flag, so a false
                    // result stops the add. If this call throws, the status bar shows the error
                    // and the add is stopped as well.
                    SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));

                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false);
                    // The status bar text is the translated add-error message, a colon and a
                    // space, then the exception text, e.g. "<translated>: <exception message>".
                    ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after a successful add; the try block is empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_SHIFT) as IShift;
                (shift as UIUDOBean).LoadFromForm(form);

                try
                {
                    // As with adding, a false result from the before-update check cancels the
                    // update.
                    SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));

                }
                catch (Exception exc)
                {
                    // An exception from the update check also cancels the update, and the
                    // translated update-error text is shown with the exception message.
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(
                        string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                var shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_SHIFT) as IShift;
                (shift as UIUDOBean).LoadFromForm(form);

                (shift as UIUDOBean).LoadToForm(form);
                // Writing the document back to the form comes first; the mode is set afterwards so
                // the loaded record is shown in OK mode.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                throw;
            }

        }


        /// <summary>
        /// Only data events from forms of type "DORBEFEN_Shift" reach the overrides below; any other
        /// form type is ignored here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so a form type that differs only in
                // letter case is not handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";

            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
