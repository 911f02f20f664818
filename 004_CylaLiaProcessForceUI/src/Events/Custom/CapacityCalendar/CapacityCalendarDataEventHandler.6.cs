/*
 * Handles data events of the capacity calendar form by passing its contents through a capacity
 * calendar document object created by the factory. Before an add or update, the object is read
 * from the form, and its before-add or before-update pass decides whether the event goes on. If
 * that pass throws, a translated error is shown in the status bar and the event is cancelled.
 * Update-before keeps the form and object in fields that update-after reuses, so the two must run
 * in that order for one form.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Repository;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

using SAPbobsCOM;

using CylaLia.ProcessForce.API.Utility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {

        public CapacityCalendarDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ICapacityCalendar udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCapacityCalendar) as ICapacityCalendar;
            ((UIUDOBean)udo).LoadFromForm(form);
            try
            {
                // The boolean from the before-add pass becomes the bubble flag, so a false result
                // stops the add.
                SetBubbleEvent(((UIUDOBean)udo).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are kept in fields, not locals, because the update-after handler refills the
            // same form from the same loaded object.
            tempForm = businessObjectInfo.CurrentForm;
            tempCapCalUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCapacityCalendar) as ICapacityCalendar;
            ((UIUDOBean)tempCapCalUdo).LoadFromForm(tempForm);

            try
            {
                SetBubbleEvent(((UIUDOBean)tempCapCalUdo).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception resourceError)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), resourceError.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is ignored, so a data source left by an earlier update
                // does not stop the refill below.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            ((UIUDOBean)tempCapCalUdo).LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            ICapacityCalendar udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCapacityCalendar) as
                                    ICapacityCalendar;
            ((UIUDOBean)udo).LoadFromForm(form);
            ((UIUDOBean)udo).LoadToForm(form);
            // This is set after the refill, so the form ends in OK mode whatever mode the refill
            // left it in.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
{
            // Only events whose form type matches the capacity calendar form are handled; all
            // others return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
        }
    }
}
