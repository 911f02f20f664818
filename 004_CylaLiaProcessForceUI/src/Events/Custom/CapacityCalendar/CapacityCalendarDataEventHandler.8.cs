/*
 * Handles SAP Business One data events for the capacity calendar form by passing a capacity
 * calendar document bean between the form and the save. Before an add or update, it builds a bean
 * from the form's contents and lets the bean's before-add or before-update check decide whether
 * the operation goes ahead. The update pair shares the instance's tempForm and tempCapCalUdo: the
 * before-update handler sets them and the after-update handler reuses them, so it depends on that
 * order. After a load, the bean is read from the form and written back to it.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public CapacityCalendarDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // A new bean with an empty key is made for each add and filled from the current
                // form.
                var tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cptCapacityCalendar) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bean's boolean result becomes the bubble flag, so a false return cancels
                    // the add.
                    SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception exc)

                {
                    // A check that throws shows the translated add-error text with the exception
                    // message, then cancels the add.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // Errors from creating or filling the bean are rethrown unchanged and reach the
                // caller without a status message.
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add path, the form and the bean go into instance members so
                // OnFormDataUpdateAfter can reuse them.
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cptCapacityCalendar) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    SetBubbleEvent((tempCapCalUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception exc)

                {
                    // Same handling as the add path, but with the update-error text, and the
                    // update is cancelled.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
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
                    // Any error from adding the Load source is ignored, so a source left on the
                    // form by an earlier update does not stop the refill or the value assignment
                    // below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }
                (tempCapCalUdo as UIUDOBean).LoadToForm(tempForm);
                // Load is set only after the bean from before the update has been written back
                // into the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cptCapacityCalendar) as ICapacityCalendar;
                (tempCapCalUdo as UIUDOBean).LoadFromForm(form);
                (tempCapCalUdo as UIUDOBean).LoadToForm(form);
                // After the refill, the mode is set back to OK, so the loaded form shows as
                // unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose extended type is DORBEFEN_CapCalendar, the same id given in
                // EnableEvent, reach the handlers above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
