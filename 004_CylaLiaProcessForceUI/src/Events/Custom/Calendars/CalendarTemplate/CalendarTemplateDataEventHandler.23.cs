/*
 * Checks and loads calendar template records for forms of type "DORBEFEN_CalTemplate" around SAP
 * Business One add, update, delete and load events. Each handler builds a Calendar_Template object
 * through UdoFactoryClass and fills it from the form with LoadFromForm. It then either asks the
 * object to validate or pushes the object's values back into the form. A failed check or an
 * exception shows a status-bar error and calls SetBubbleEvent(false) to stop the add, update or
 * delete. Update is split across two events: the before-handler stores the form and object in
 * tempForm and tempUdo, and the after-handler reuses them, so the two must run in that order on
 * the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    internal partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen while the object reads and rewrites it; the finally block unfreezes
        /// it on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var baseObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Calendar_Template);
                var calendarTemplateObject = baseObject as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                (calendarTemplateObject as API.Core.UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd means the data was rejected; the reason
                // comes from ErrorDescription and the add is cancelled.
                if (!(calendarTemplateObject as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", baseObject.ErrorDescription);
                    form.Freeze(false); SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // needs the same form and object; on success the form stays frozen until that
                // after-handler unfreezes it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                var baseObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Calendar_Template);
                tempUdo = baseObject as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" user data source if the form lacks it; if it already exists,
                // Add throws and the error is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            // Refreshes the form from the object kept by the before-handler, then lifts the freeze
            // that handler left on; the catch also unfreezes, so a failure does not leave the form
            // frozen.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Sets "Load" to "3" once the reload is done; any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var baseObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Calendar_Template);
                var calendarTemplateObject = baseObject as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                (calendarTemplateObject as API.Core.UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the template may be removed; a false result cancels
                // the delete and shows the object's ErrorDescription.
                if (!baseObject.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", baseObject.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Resets "Load" to "0" before each load; if the form has no such source, Item
                // throws and the catch creates the source before setting it.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var baseObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Calendar_Template);
                var calendarTemplateObject = baseObject as API.Documents.Calendars.CalendarTemplate.ICalendarTemplate;
                (calendarTemplateObject as API.Core.UIUDOBean).LoadFromForm(form);
                (calendarTemplateObject as API.Core.UIUDOBean).LoadToForm(form);
                // After filling, the form goes to OK mode so the reload itself is not treated as
                // an unsaved edit, unless it is in View mode, which is kept.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                else
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Limits these data handlers to the calendar template form type.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
