/*
 * Handles data events for the capacity calendar form, filtered by form type. Each handler builds a
 * capacity calendar object through the factory and copies the form's values into it. Add and
 * update are then approved or cancelled by that object's before-add and before-update checks. The
 * form and object from the before-update step are kept in fields so the after-update step can
 * write the object back to the same form. So an update-after call depends on a preceding
 * update-before on this instance.
 */
using System;
using System.Windows;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Lookup;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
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
            var form = businessObjectInfo.CurrentForm;
            var capCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (capCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean returned by the check becomes the bubble result, so false stops the
                // add.
                SetBubbleEvent((capCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                
                // Any exception is shown as a short error, with the translated prefix followed by
                // the exception text, and then the add is cancelled.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"),ex.Message),BoMessageTime.bmt_Short,BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These fields carry state to OnFormDataUpdateAfter. Without this step running first,
            // that method would work on unset or stale values.
            tempForm=businessObjectInfo.CurrentForm;
            tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
            try
            {
                
                SetBubbleEvent((tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"),ex.Message),BoMessageTime.bmt_Short,BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Failures from Add are ignored. The Item call below uses the "Load" source
                // whether or not this call created it.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
            // The "Load" flag is set only after the object has been written back to the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
           
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var capCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            (capCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

            (capCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            // Put back in OK mode after LoadToForm writes its values, so the reload does not leave
            // the form looking edited.
            form.Mode = BoFormMode.fm_OK_MODE;
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this one form type are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
