/*
 * Checks and refreshes calendar template records on forms whose FormTypeEx is
 * "DORBEFEN_CalTemplate". Before an add, update or delete, a new calendar template document is
 * filled from the form and asked whether the action may go ahead. A false answer or an exception
 * shows a status-bar error and cancels the event with SetBubbleEvent(false). Update is split
 * across two events that share the fields tempForm and tempUdo, so the before handler must run
 * first. A user data source named "Load" is reset to "0" before a load and set to "3" after an
 * update, and each handler freezes the form while it works.
 */
using System;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.API.Documents.BillOfOperations;

using SAPbouiCOM;

using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [Log]
    [EnableEvent("DORBEFEN_CalTemplate")]
    internal partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Has no setup of its own.
        /// </summary>
        public CalendarTemplateDataEventHandler()
        { }

        /// <summary>
        /// LoadToFormBeforeAdd decides whether the add proceeds, using a document filled from the
        /// form's current values.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The document is a local variable created on each call, so nothing from an
                    // earlier add is carried over.
                    CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                    ((UIUDOBean)tempUdo).LoadFromForm(form);
                    // The document's ErrorDescription is shown only for a false result, while an
                    // exception shows its own message in the catch below.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        form.Freeze(false);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                    // Besides the status-bar message, the exception object itself is passed to
                    // ExceptionHandler to be recorded.
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                    SetBubbleEvent(false); 
                    return;
                }
                finally
                {
                    // Runs on every path, including both early returns, so the form is not left
                    // frozen after an add check.
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                // Rethrows unchanged, so an exception from reading CurrentForm reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// The form and document go into fields rather than locals because OnFormDataUpdateAfter
        /// reuses them to refresh the form once the update has been saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // There is no finally block here: on success the form stays frozen until
                // OnFormDataUpdateAfter unfreezes it.
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false); 
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false); 
            }
        }

        /// <summary>
        /// Writes tempUdo, filled in OnFormDataUpdateBefore, back into tempForm, then marks "Load"
        /// with "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try 
                {
                    // Adding fails when OnFormDataLoadBefore has already created "Load", and the
                    // empty catch lets that pass so the value can still be set below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { } 

                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // Releases the freeze left in place by OnFormDataUpdateBefore.
                    tempForm.Freeze(false);
                }
                catch (Exception exception)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                
                try
                {
                    // An update leaves "3" here, while a load resets the value to "0". Failures
                    // are ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch { } 
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Before a delete, CanDelete on a document filled from the form decides whether it may
        /// proceed, and false cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;

                    ((UIUDOBean)tempUdo).LoadFromForm(form);
                    // CanDelete is reached through IUDOBean, whereas the loading calls go through
                    // UIUDOBean.
                    if (!((IUDOBean)tempUdo).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                    SetBubbleEvent(false); 
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Ensures "Load" exists and holds "0" before a record is loaded.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // If "Load" is missing, Item throws, and the catch creates it with length 5
                    // and then sets the value.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                } catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a load, the document is filled from the form and written back, so its own
        /// form-filling runs on every record shown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CalendarTemplate) as CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                    ((UIUDOBean)tempUdo).LoadFromForm(form);
                    ((UIUDOBean)tempUdo).LoadToForm(form);

                    // Any mode other than view becomes OK mode, so a freshly loaded record does
                    // not appear changed. For example, update or add mode becomes OK, and view
                    // mode stays view.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    else
                        form.Mode = BoFormMode.fm_VIEW_MODE;

                }
                catch (Exception exception)
                {
                    // Load errors are shown and recorded, but the load is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type are handled. Every other form returns false here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
