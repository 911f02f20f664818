/*
 * Runs business logic for data events on the capacity calendar form, whose form type is
 * "DORBEFEN_CapCalendar". Each handler builds a capacity calendar bean from the factory and fills
 * it from the current form. Before an add or update, the bean's own check decides whether the
 * event continues, and an exception shows a translated status-bar error and cancels the event. The
 * before-update handler stores the form and bean in fields that the after-update handler reuses,
 * so the two must run in that order for the same form. After a load, the form is refilled from the
 * bean and set back to OK mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.API.Core.ManageWindows;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {

        public CapacityCalendarDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                var capCalBean = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                (capCalBean as UIUDOBean).LoadFromForm(oForm);
                try
                {
                    // The bean's result becomes the bubble flag, so false stops the add before it
                    // reaches the database.
                    SetBubbleEvent((capCalBean as UIUDOBean).LoadToFormBeforeAdd(oForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // Cancels the add when the check itself throws, instead of letting unchecked
                    // data through.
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
                // These fields carry the same form and bean into OnFormDataUpdateAfter, which has
                // no other way to reach the bean that checked this update.
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                    // The empty catch lets a repeated update carry on when adding fails, for
                    // example because "Load" already exists from an earlier update on this form.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {

                }
                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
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
                var oForm = businessObjectInfo.CurrentForm;
                var capCalBean = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar);
                (capCalBean as UIUDOBean).LoadFromForm(oForm);
                (capCalBean as UIUDOBean).LoadToForm(oForm);
                // Writing values into the form can mark it as changed, so the mode is reset to
                // show the loaded record as unmodified.
                oForm.Mode = BoFormMode.fm_OK_MODE;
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
                // Matches the same form type as the EnableEvent attribute, so the handlers run
                // only for the capacity calendar form.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
