/*
 * Handles the business-data events of the "DORBEFEN_RscCalendar" form by routing them through a
 * resource calendar document built from the form. Before an add, update or delete, it gets a fresh
 * document from UdoFactoryClass, fills it from the form and lets it check the data. A rejection or
 * exception shows a status-bar error and calls SetBubbleEvent(false) to cancel the action. The
 * tempForm and tempUdo fields carry the form and document from OnFormDataUpdateBefore to
 * OnFormDataUpdateAfter, so these two must run as a pair. After a successful update, the user can
 * open the schedule form filtered to the calendar's resource.
 */
using CylaLia.Core;
using CylaLia.Core.Reflection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    partial class ResourceCalendarDataEventHandler : ApplicationDataEvent
    {
        public ResourceCalendarDataEventHandler() : base() { }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try so that the finally block can unfreeze it however
            // the method exits.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it;
                // the finally block releases it.
                form.Freeze(true);
                // The factory result is cast with `as`, which gives null if the object does not
                // implement IResourceCalendar.
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                global::CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar udo = tempUdo as global::CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                ((UIUDOBean)udo).LoadFromForm(form, true);
                // A false result means the document rejected the add; its ErrorDescription is
                // shown, and SetBubbleEvent(false) stops the add.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception during preparation also cancels the add, after it is shown and
                // registered with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Clears the ORCL_RscNm user data source once the add has run; the empty catch
                // discards any failure, such as that source not being on the form.
                form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
            }
            catch { }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {              
                // The form is kept in a field for OnFormDataUpdateAfter. There is no finally block
                // here, so on success the form stays frozen until OnFormDataUpdateAfter unfreezes
                // it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as global::CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                
                // On rejection the form is unfrozen here, because no later step will unfreeze it
                // once the update is cancelled.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // The null-conditional call skips the unfreeze when tempForm holds no form.
                tempForm?.Freeze(false);
            }            
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // The reschedule prompt appears only when the update itself succeeded, even if the
            // reload above failed.
            if (businessObjectInfo.ActionSuccess)
            {
                
                // The dialog uses button 1 as the default, and a return of 1 means the translated
                // "Yes" button was pressed.
                if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCallendarChangeReschedule"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No")) == 1)
                {
                    var scheduleForm = FormDispatcher.Dispatch("DORBEFEN_MORSched");
                    var processForceForm = scheduleForm.LoadForm();
                    var userDatasources= processForceForm.DataSources.UserDataSources;
                    // Setting both resource_f and resource_t to the same code limits the schedule
                    // form's resource range to this one resource.
                    userDatasources.Item("resource_f").Value= tempUdo.U_ResourceCode;
                    userDatasources.Item("resource_t").Value = tempUdo.U_ResourceCode;
                }
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                global::CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as global::CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                ((UIUDOBean)udo).LoadFromForm(form);
                // CanDelete decides whether the delete may go ahead. If it may, ORCL_RscNm is
                // cleared; otherwise the document's error is shown and the delete is cancelled.
                if (udo.CanDelete())
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCL_RscNm").ValueEx = "";
                    }
                    catch { }
                }
                else
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// No work is done before a record loads.
        /// </summary>
        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Each load builds a fresh document that reads the loaded record from the form and
                // then writes its post-load values back.
                global::CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar) as global::CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.IResourceCalendar;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                // Setting OK mode leaves the freshly loaded form unchanged, and a form opened in
                // view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for events whose form type matches the one named in EnableEvent,
            // so other forms are not handled here.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_RscCalendar");
        }
    }
}
