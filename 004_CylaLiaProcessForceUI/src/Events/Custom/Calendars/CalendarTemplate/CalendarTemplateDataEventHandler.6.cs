/*
 * Handles the data events of calendar template forms and checks each add, update and delete
 * through a calendar template document before the event goes ahead. Each handler gets a document
 * from UdoFactoryClass and fills it from the form with LoadFromForm. If the document rejects the
 * change or anything throws, the handler shows a status bar error and cancels the event with
 * SetBubbleEvent(false). Update is split across two events that share the tempForm and tempUdo
 * fields. OnFormDataUpdateBefore sets them, and OnFormDataUpdateAfter reads them, so it depends on
 * the before handler having run first.
 */
using System;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    internal partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the document works, and the finally block unfreezes it on
        /// every path, whether the add succeeds, is rejected or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // If the factory returns an object that is not an ICalendarTemplate or UIUDOBean,
                // the as casts give null. The next call then throws, and the catch below cancels
                // the add.
                var udo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CalendarTemplate) as
                        ICalendarTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // The boolean returned by LoadToFormBeforeAdd decides whether the add proceeds,
                // and the document's ErrorDescription becomes the status bar message.
                var loadToForm = (udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form);
                if (!loadToForm)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);

                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The form and document go into fields rather than locals so that OnFormDataUpdateAfter
        /// can write the document back to the same form once the update has been saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CalendarTemplate) as
                        ICalendarTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                var loadToForm = (tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                if (!loadToForm)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

                // Unlike add and delete there is no finally here, so the form is unfrozen here
                // because OnFormDataUpdateAfter does not run once the update is cancelled.
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Has no finally, so each path unfreezes the form itself: the success branch and the catch
        /// branch both call Freeze(false).
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" sits in its own empty catch, so a throw, for example when
                // OnFormDataLoadBefore already created the source, does not stop the reload below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { };
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // After an update "Load" holds "3", while OnFormDataLoadBefore sets it to "0". Any
                // failure here is ignored so the update itself is not affected.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CalendarTemplate) as
                        ICalendarTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // Deletion goes through only when CanDelete returns true. Otherwise the document's
                // ErrorDescription is shown and the delete is cancelled.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // If Item throws because the form has no "Load" source yet, the catch creates it
                // with length 5 and then sets it to "0". The update path creates it with length 1
                // instead.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CalendarTemplate) as
                        ICalendarTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                // Sets the mode after LoadToForm has written to the form: view mode is kept, and
                // any other mode becomes OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                else
                    form.Mode = BoFormMode.fm_VIEW_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is "DORBEFEN_CalTemplate" reach the handlers
            // above, which is the same ID given in the EnableEvent attribute.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
            return result;
        }
    }
}
