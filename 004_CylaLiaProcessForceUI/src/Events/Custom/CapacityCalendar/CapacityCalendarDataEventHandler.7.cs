/*
 * Handles data events of capacity calendar forms by copying form contents into a capacity calendar
 * document object from UdoFactoryClass and back again. Before add and before update, the object's
 * check result is passed to SetBubbleEvent, so it decides whether the operation goes ahead. An
 * exception shows a translated status-bar error and cancels the operation. The update-before
 * handler stores the form and object in fields that the update-after handler reuses, so
 * update-after relies on update-before having run first.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var parentForm = businessObjectInfo.CurrentForm;
            var capCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;

            //SBO Item -> CapCal
            (capCalUdo as UIUDOBean).LoadFromForm(parentForm);

            try
            {
                // The boolean returned by LoadToFormBeforeAdd becomes the bubble flag, and false
                // stops the add.
                SetBubbleEvent((capCalUdo as UIUDOBean).LoadToFormBeforeAdd(parentForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Written in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, these fields are
        /// shared by all forms that this handler instance serves.
        /// </summary>
        private Form tempForm;

        private ICapacityCalendar tempCapCalUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;

            //SBO Item -> CapCalendarUdo            
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source whose name already exists throws, so the exception is
                // ignored. The "Load" source is then reused on later updates.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
                // ignored
            }

            //CapCalUdo -> SBO Item
            (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
            // This runs only after the object has been written back into the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var parentForm = businessObjectInfo.CurrentForm;
            var capCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;

            //parent SBO Item -> Temp CapCal
            (capCalUdo as UIUDOBean).LoadFromForm(parentForm);
            //Temp CapCal -> copied SBO Item
            (capCalUdo as UIUDOBean).LoadToForm(parentForm);

            // Leaves the form in OK mode after the reload, so it is shown with no pending changes.
            parentForm.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The overrides above run only for forms of this type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
