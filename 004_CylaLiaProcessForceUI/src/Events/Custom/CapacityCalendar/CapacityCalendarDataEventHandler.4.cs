/*
 * Handles data events of the capacity calendar form. Before an add or update, it builds a capacity
 * calendar document from the form's values and lets that document decide whether the event goes
 * ahead. After an update, it writes the document back to the form, and after a load it refreshes
 * the form and returns it to OK mode. The before-add and before-update handlers store the form and
 * document in the shared fields tempForm and tempCapCalUdo. OnFormDataUpdateAfter reads those
 * fields without setting them, so it relies on OnFormDataUpdateBefore having run first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // The factory is called with an empty string, and the resulting document is then
                // filled from the current form values.
                tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar;
                (tempCapCalUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    // The boolean from LoadToFormBeforeAdd is passed to SetBubbleEvent, so a false
                    // result stops the add.
                    SetBubbleEvent((tempCapCalUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm));

                }
                catch (Exception ex)
                {
                    // An exception raised during the check is shown as a short translated status
                    // bar error, and the add is blocked instead of the exception being rethrown.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                     $"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                     BoMessageTime.bmt_Short,
                     BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                // Exceptions from creating the document or reading the form are rethrown
                // unchanged.
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar;
                (tempCapCalUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    // As with add, a false result from LoadToFormBeforeUpdate or any exception
                    // stops the update.
                    SetBubbleEvent((tempCapCalUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                     $"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                      SAPbouiCOM.BoMessageTime.bmt_Short,
                      SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from this Add call is ignored, so a "Load" source left by an
                    // earlier update does not stop the rest of the method.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {

                }
                (tempCapCalUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // "Load" is set to "2" only after the stored document has been written back to the
                // form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                // A fresh document is created here instead of using the shared fields, so loading
                // a record does not replace the document kept for a pending update.
                ICapacityCalendar capCalUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar;


                (capCalUdo as API.Core.UIUDOBean).LoadFromForm(form);
                (capCalUdo as API.Core.UIUDOBean).LoadToForm(form);
                // Setting OK mode after LoadToForm leaves the form marked unmodified, as it should
                // be right after a load.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits this handler to forms of type DORBEFEN_CapCalendar, the same type named in
                // the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
