/*
 * Handles data events for forms of type DORBEFEN_CapCalendar, syncing the form with a capacity
 * calendar document object created by UdoFactoryClass. Before an add or update, a fresh document
 * is read from the form and its check result decides whether the operation goes ahead. After an
 * update or load, the document writes its values back into the form. The update handlers share
 * state: OnFormDataUpdateBefore stores the form and document in class members, and
 * OnFormDataUpdateAfter reuses them, so it depends on the before-handler having run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                ICapacityCalendar tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
        
                try
                {
                    // The bool returned by LoadToFormBeforeAdd becomes the bubble flag, so false
                    // cancels the add.
                    SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm));
                }
                catch (System.Exception ex)
                {
                    // If the check throws, a short error with the translated add-error prefix is
                    // shown and the add is cancelled instead of the exception propagating.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add and load handlers, these assign class members rather than locals,
                // so OnFormDataUpdateAfter can reuse this form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));

                }
                catch (System.Exception ex)
                {
                    // Same handling as in the add path, but with the update-error prefix, and the
                    // update is cancelled.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from adding the "Load" user data source is ignored, so the
                    // handler still reaches LoadToForm when the source cannot be added.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception) { }
                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                // Runs only after LoadToForm returns, and reads the form and document stored by
                // OnFormDataUpdateBefore.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                ICapacityCalendar tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);

                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                // Set after LoadToForm, so the values it writes do not leave the freshly loaded
                // form in a changed mode.
                tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Handles only events whose FormTypeEx matches the form type named in the class
                // attribute.
                bool tempBool = (businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar");
                return tempBool;

            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
