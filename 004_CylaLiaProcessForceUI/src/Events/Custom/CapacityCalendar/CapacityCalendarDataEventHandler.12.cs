/*
 * Handles SAP Business One data events for the "DORBEFEN_CapCalendar" form by moving data between
 * the form and a capacity calendar document made by UdoFactoryClass. Before an add or an update,
 * the document is filled from the form, and the boolean from LoadToFormBeforeAdd or
 * LoadToFormBeforeUpdate is passed to SetBubbleEvent. If that call throws, a translated status-bar
 * error is shown and false is passed instead. The before-update handler keeps the form and
 * document in tempForm and tempCapCalUdo, which the after-update handler reuses, so update-after
 * relies on update-before having run first. After a load, the document is rebuilt from the form,
 * written back, and the form is set to OK mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    internal partial class CapacityCalendarDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var newCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (newCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The returned boolean decides the bubble flag for the add, just as the catch
                    // below forces it to false on an exception.
                    SetBubbleEvent((newCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals so OnFormDataUpdateAfter can write the same
                // document back into the same form once the update has gone through.
                tempForm = businessObjectInfo.CurrentForm;
                tempCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    SetBubbleEvent((tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" throws when the data source already exists, for example after an
                // earlier update on this form; that exception is ignored so the value can still be
                // set below.
                try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch (Exception) { }

                (tempCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var newCapCalUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (newCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (newCapCalUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // Set after LoadToForm so the form ends in OK mode whatever mode writing the
                // values left it in.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the form type also named in the EnableEvent attribute are
                // handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CapCalendar";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
