/*
 * Handles form data events for the capacity calendar form by routing each add, update and load
 * through a capacity calendar document that reads the form's values and writes them back. Before
 * add and update, a new document is loaded from the form, and its LoadToFormBefore result decides
 * whether the event goes on. An exception shows a translated error in the status bar and cancels
 * the event. The update path keeps its document and form in fields so the after-update handler can
 * write them back, so before-update must run first for the same form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter, so it stays null until
        /// a before-update event has run.
        /// </summary>
        ICapacityCalendar tempCapCalUdo;
        Form tempForm;
        public CapacityCalendarDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            ICapacityCalendar capCalUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (capCalUdo as UIUDOBean).LoadFromForm(form);
            try
            {
                // The returned bool becomes the bubble event, so false cancels the add.
                SetBubbleEvent((capCalUdo as UIUDOBean).LoadToFormBeforeAdd(form));
            }catch(Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}",
                                        SAPbouiCOM.BoMessageTime.bmt_Short,
                                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in the field, not a local, because the after-update handler writes back to this
            // same form.
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}",
                                        SAPbouiCOM.BoMessageTime.bmt_Short,
                                        SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a "Load" user data source that already exists throws, so the empty catch
                // lets later updates reuse the existing one.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
            // Set only after LoadToForm has written the stored document's values back onto the
            // form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar docCap = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (docCap as UIUDOBean).LoadFromForm(form);
            (docCap as UIUDOBean).LoadToForm(form);
            // Puts the form in OK mode after LoadToForm has written values back.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // True only on an exact match with the form type named in the EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar");
        }
    }
}
