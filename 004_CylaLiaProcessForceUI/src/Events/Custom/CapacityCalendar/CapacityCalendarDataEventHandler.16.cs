/*
 * Handles SAP Business One data events for the capacity calendar form. Before an add or update, it
 * builds a capacity calendar document from the form and lets that document decide whether the
 * operation goes ahead. After a load or update, it writes the document back into the form. The
 * update path shares state across two calls: OnFormDataUpdateBefore stores the form and document
 * in class members that OnFormDataUpdateAfter then reuses, so the before event has to run first.
 */
using CylaLia.Core.BaseUdoForMD.BusinessLogic.Handlers.DataEvents;
using CylaLia.Core.BaseUdoForMD.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using System;
using CylaLia.ProcessForce.API.Screens.Base;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Messages;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            // A new document is created for each event with an empty key and filled from the form;
            // here it is a local, unlike in the update path.
            var tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cpCapacityCalendar) as ICapacityCalendar;
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd becomes the bubble flag, so a false
                // result cancels the add.
                SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // An exception also cancels the add, after the translated error and the exception
                // message are shown on the status bar.
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These assign class members rather than locals, so OnFormDataUpdateAfter can write
            // the same document back into the same form.
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cpCapacityCalendar) as ICapacityCalendar;
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is ignored, so the Item lookup below runs whether or not
                // the source was just added.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            var tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cpCapacityCalendar) as ICapacityCalendar;
            (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);
            (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
            tempForm.Mode = BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Compares against the same form type string as the EnableEvent attribute; any other
            // form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
