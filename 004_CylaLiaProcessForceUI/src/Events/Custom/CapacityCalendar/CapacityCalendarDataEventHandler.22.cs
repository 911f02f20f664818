/*
 * Handles the capacity calendar form's data events around add, update and load. Each handler asks
 * the factory for a blank capacity calendar document and fills it from the current form with
 * LoadFromForm. Before add or update, the document's check decides whether the event goes on.
 * After update or load, the document writes its data back to the form. HandleEvent limits all this
 * to forms of the enabled type. A failed check is shown on the status bar and cancels the event;
 * other exceptions are rethrown.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.Data;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public  CapacityCalendarDataEventHandler()
        {
        }
        /// <summary>
        /// Builds a capacity calendar document from the form's current values before the record is
        /// added, so the document can check or adjust them.
        /// </summary>
        [Log("extreeme")]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            ICapacityCalendar tempCapCalUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_F_CpctyCalendar_D) as ICapacityCalendar;
                ((UIUDOBean)tempCapCalUdo).LoadFromForm(tempForm);
                try
                {
                    // The bool returned by LoadToFormBeforeAdd becomes the bubble event, so false
                    // stops the add before it reaches the database.
                    this.SetBubbleEvent(((UIUDOBean)tempCapCalUdo).LoadToFormBeforeAdd(tempForm));
                }
                catch (Exception ex)
                {
                    // The message is the translated add-error prefix followed by the exception's
                    // own text, for example "prefix: reason".
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // Any exception in the check also cancels the add.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace for the logging aspect and the
                // caller.
                throw;
            }
        }
        [Log("extreeme")]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            ICapacityCalendar tempCapCalUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_F_CpctyCalendar_D) as ICapacityCalendar;
                ((UIUDOBean)tempCapCalUdo).LoadFromForm(tempForm);
                try
                {
                    // Same check as for add, but through LoadToFormBeforeUpdate; false blocks the
                    // update.
                    this.SetBubbleEvent(((UIUDOBean)tempCapCalUdo).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // A failed update check cancels the event in the same way as a failed add
                    // check.
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }
        [Log("extreeme")]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            ICapacityCalendar tempCapCalUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_F_CpctyCalendar_D) as ICapacityCalendar;
                try
                {
                    // The "Load" user data source may already exist after an earlier update on the
                    // same form. The empty catch lets the handler reuse it instead of failing.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2"; // after Update, when interface will refresh data - there will be Load - not new data to load
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Log("extreeme")]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                var tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_F_CpctyCalendar_D) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                // LoadToForm writes values into the form, so the mode is reset to OK afterwards.
                // This way the freshly loaded record is not left marked as edited.
                tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        [Log("extreeme")]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Only forms with this exact type string get the data events above; every other
                // form returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
