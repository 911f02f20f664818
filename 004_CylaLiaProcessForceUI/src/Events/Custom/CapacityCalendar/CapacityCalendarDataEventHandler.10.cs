/*
 * Handles data events for forms of type "DORBEFEN_CapCalendar" by passing their contents through a
 * capacity calendar document made by the factory. The before-add, before-update and after-load
 * handlers each read the form into a new document and write it back. Before an add or update, that
 * result decides whether the action goes ahead. The update handlers share the form and document
 * fields, so the after-update handler relies on the before-update handler having run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ICapacityCalendar processForceObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (processForceObject as UIUDOBean).LoadFromForm(form);
            try
            {
                // A false result from the bean stops the add. Any exception also stops it and
                // shows the translated error with the exception message on the status bar.
                SetBubbleEvent((processForceObject as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are kept in fields rather than locals because OnFormDataUpdateAfter reuses
            // this form and document.
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is ignored, so the value below is set whether the source
                // is new or already on the form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { }
            (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ICapacityCalendar processForceObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (processForceObject as UIUDOBean).LoadFromForm(form);
            (processForceObject as UIUDOBean).LoadToForm(form);
            // This is set after LoadToForm, so the form ends in OK mode whatever mode those writes
            // left it in.
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the form type named in the class attribute is handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
