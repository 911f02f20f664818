/*
 * Intercepts add, update and load data events of forms whose type is DORBEFEN_CapCalendar and
 * routes each through a capacity calendar document object built by UdoFactoryClass. Before an add
 * or update, the document is filled from the form, and its result decides through SetBubbleEvent
 * whether the operation goes ahead; an exception cancels it and shows a translated error on the
 * status bar. The update path shares the form and document through class fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form. After a load,
 * the document writes back into the form, which is then put in OK mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Attributes.Logging;
using System;
using CylaLia.Core.UI.Attributes;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public CapacityCalendarDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Builds a fresh document, copies the form's values into it with LoadFromForm, and lets
        /// LoadToFormBeforeAdd return whether the add may continue; here the document stays local,
        /// unlike in the update path.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar tempCapCalUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CapacityCalendar) as CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar;
            (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

            try
            {
                SetBubbleEvent((tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm));
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                // Cancels the add so it does not proceed after preparation has thrown.
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Assigns the class fields rather than locals, so OnFormDataUpdateAfter reuses this
            // form and this already filled document.
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CapacityCalendar) as CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar;
            (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                // Cancels the update in the same way as a failed add.
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Registers a short-number user data source named Load with size 1. Any exception
                // from Add is swallowed, so a form that already carries this source still reaches
                // the reload and the Item lookup below.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);

            }
            catch (Exception)
            { }
            (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
            // Sets Load to "2" only after LoadToForm has written the document back into the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar tempCapCalUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CapacityCalendar) as CylaLia.ProcessForce.API.Documents.CapacityCalendar.ICapacityCalendar;
            (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
            (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
            // Puts the form in OK mode after LoadToForm, whatever values it wrote, so the freshly
            // loaded record is shown in that mode.
            tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Compares FormTypeEx exactly and case-sensitively with the id in the EnableEvent
            // attribute, so events from any other form are not handled here.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
            return result;
        }
    }
}
