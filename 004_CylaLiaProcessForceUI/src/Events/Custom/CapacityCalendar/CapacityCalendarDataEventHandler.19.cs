/*
 * Handles data events for the capacity calendar form by passing form values through a newly
 * created capacity calendar document object. Before an add or an update, the form is read into the
 * document, and the result of its LoadToFormBeforeAdd or LoadToFormBeforeUpdate call decides
 * whether the event goes on. An exception cancels the event and shows a translated error on the
 * status bar. The update path keeps the form and document in fields so the after-update handler
 * can write that document back and set a "Load" data source to 2. After a load, the values are
 * read and written back, and the form returns to OK mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler() : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var CurrentForm = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Custom_CapacityCalendar) as ICapacityCalendar;
            (udo as UIUDOBean).LoadFromForm(CurrentForm);
            try
            {
                // The bubble flag comes straight from the document's pre-add call, so that result
                // alone decides whether the add proceeds.
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(CurrentForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are fields, not locals, because OnFormDataUpdateAfter reuses both, which
            // relies on this handler having run first for the same update.
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Custom_CapacityCalendar) as ICapacityCalendar;
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is swallowed, so LoadToForm and the assignment below
                // still run.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
            // The lookup expects "Load" to exist, either from the Add above or from an earlier
            // update on the same form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var CurrentForm = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Custom_CapacityCalendar) as ICapacityCalendar;
            (udo as UIUDOBean).LoadFromForm(CurrentForm);
            (udo as UIUDOBean).LoadToForm(CurrentForm);
            // The mode is set only after LoadToForm has written the values back.
            CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
