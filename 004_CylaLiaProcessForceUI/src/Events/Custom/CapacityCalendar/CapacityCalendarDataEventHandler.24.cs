/*
 * Handles data events for forms of type DORBEFEN_CapCalendar with a capacity calendar object from
 * UdoFactoryClass, which is read from the form and written back to it. For add and update, the
 * boolean from LoadToFormBeforeAdd or LoadToFormBeforeUpdate decides whether the action goes
 * ahead. An exception shows a translated error on the status bar and cancels the action. The
 * update pair shares the tempForm and tempCapCalUdo fields, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.API.Core;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler()
            : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            ICapacityCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (udo as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // The translated DORBEFEN_AddError text comes before the exception message, joined
                // by ": ", as a short error on the status bar.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields so OnFormDataUpdateAfter can reuse the same form and object after the
            // update.
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding Load throws if the form already has it. The empty catch ignores that, so
                // the Item lookup below works in both cases.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
            // Load is set to "2" only after the object has been written back into the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            ICapacityCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (udo as UIUDOBean).LoadFromForm(form);
            (udo as UIUDOBean).LoadToForm(form);
            // Always switches to OK mode after a load, whatever mode the form was in.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_CapCalendar reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
