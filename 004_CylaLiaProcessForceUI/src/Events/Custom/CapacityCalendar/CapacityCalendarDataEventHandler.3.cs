/*
 * Handles SAP Business One data events for the capacity calendar form type by passing each add,
 * update and load through a capacity calendar UDO bean made by the factory. Before an add or
 * update, the form is copied into a new bean, and the bean's result decides whether the event goes
 * ahead; an exception shows a translated error and cancels the event. The before-update handler
 * stores the form and bean in tempForm and tempCapCalUdo, which the after-update handler reads, so
 * the before step must run first. After a load, the bean rereads the form, writes it back, and the
 * form returns to OK mode.
 */
using System;
using CylaLia.BaseLayer;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Utils;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Database;
using NLog;
using SAPbobsCOM;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                var capacityCalendarDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar)
                    as CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar;

                (capacityCalendarDocument as UIUDOBean).LoadFromForm(form);

                try
                {
                    // The bool from LoadToFormBeforeAdd becomes the bubble-event flag, so false
                    // stops the add.
                    SetBubbleEvent(((UIUDOBean)capacityCalendarDocument).LoadToFormBeforeAdd(form));
                }
                catch (Exception exc)
                {
                    ConnectionHolder.Application.StatusBar
                        .SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {exc.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);

                    // The error is reported on the status bar and the add is cancelled instead of
                    // the exception being rethrown.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields, not locals, because OnFormDataUpdateAfter reuses this exact
                // form and bean after the update.
                tempForm = businessObjectInfo.CurrentForm;

                tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar)
                    as CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar;

                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    SetBubbleEvent(((UIUDOBean)tempCapCalUdo).LoadToFormBeforeUpdate(tempForm));
                }

                catch (Exception exc)
                {

                    ConnectionHolder.Application.StatusBar
                        .SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exc.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);

                    // As with an add, a failed update is reported and cancelled instead of
                    // rethrown.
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
                    // The empty catch lets the update go on when this Add call fails, for example
                    // on a later update where "Load" already exists.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }

                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                // The flag is set to "2" only after the stored bean has been written back to the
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
                var form = businessObjectInfo.CurrentForm;

                var capacityCalendarDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar)
                    as CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar;

                (capacityCalendarDocument as UIUDOBean).LoadFromForm(form);
                (capacityCalendarDocument as UIUDOBean).LoadToForm(form);

                // This is set after LoadToForm, so the loaded form ends in OK mode whatever mode
                // the writes left it in.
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
                // Only events from this form type are handled, the same type named in the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
