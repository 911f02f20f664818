/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_CapCalendar" by moving values
 * between the form and a company capacity calendar document made by the factory. Before add and
 * update, the document is loaded from the form, and its result decides whether the event goes on;
 * an exception shows a translated status-bar error and cancels. The update-before handler keeps
 * the form and document in shared fields that the update-after handler reuses, so the two must run
 * in that order for the same form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.CapacityCalendar;

    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Creates a fresh document with an empty key on each add, so no values from earlier
            // events carry over.
            var capCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enCompanyCapCalendar) as ICapacityCalendar;
            (capCalUdo as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble flag: false stops the
                // add.
                SetBubbleEvent((capCalUdo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception e)
            {
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                // Cancels the add after any failure, even though the status bar only shows the
                // message.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields so that OnFormDataUpdateAfter writes back through this same document
            // and form.
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enCompanyCapCalendar) as ICapacityCalendar;
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);

            try
            {
                SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (System.Exception e)
            {
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Add throws if "Load" already exists on the form, and the empty catch lets
                    // later updates carry on.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception) { }
                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (System.Exception) { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var capCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enCompanyCapCalendar) as ICapacityCalendar;
            (capCalUdo as UIUDOBean).LoadFromForm(form);
            (capCalUdo as UIUDOBean).LoadToForm(form);

            // Runs after LoadToForm has written the values, so the loaded record is shown in OK
            // mode.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only this form type is handled; all other forms are skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
