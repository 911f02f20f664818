/*
 * Checks and reloads calendar template data as SAP Business One form data events fire for the
 * "DORBEFEN_CalTemplate" form. Each handler gets a new calendar template document from the factory
 * and fills it from the form; the document then checks the data or writes it back to the form. Any
 * failure shows a status bar message and calls SetBubbleEvent(false) to cancel the event. An
 * update spans two calls: the before-handler stores the form and document in tempForm and tempUdo,
 * and the after-handler reuses them. A "Load" user data source is set to "0" before loading and to
 * "3" after an update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    partial class CalendarTemplateDataEventHandler : ApplicationDataEvent
    {
        public CalendarTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new template is added. The form's values go into a new document, and a
        /// false result from LoadToFormBeforeAdd cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                var _oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CalendarTemplate) as ICalendarTemplate;
                (_oUDO as UIUDOBean).LoadFromForm(_form);
                if (!(_oUDO as UIUDOBean).LoadToFormBeforeAdd(_form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", _oUDO.ErrorDescription);
                    _form.Freeze(false);
                    // Cancelling here stops the add from going any further, and the finally block
                    // still unfreezes the form.
                    SetBubbleEvent(false);
                }

            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs the same check as the add handler, but keeps the form and document for
        /// OnFormDataUpdateAfter. There is no finally block, so a successful check leaves the form
        /// frozen until the after-handler unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CalendarTemplate) as ICalendarTemplate);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // If reading CurrentForm throws, tempForm keeps whatever value it held before, so
                // it is only unfrozen when a form is stored.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when "Load" already exists, and the empty catch ignores that, so the
                // source is created at most once per form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets "3" to mark that the update has finished; any error here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        /// <summary>
        /// Runs before a delete and lets the document's CanDelete decide whether it may go ahead.
        /// The form is unfrozen only in the finally block.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                var _oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CalendarTemplate) as ICalendarTemplate;
                (_oUDO as UIUDOBean).LoadFromForm(_form);
                if (!_oUDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", _oUDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                // Resets "Load" to "0". If Item throws because the source is missing, the catch
                // creates it with length 5 and then sets it.
                _form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                _form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                _form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                var _oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_CalendarTemplate) as ICalendarTemplate;
                (_oUDO as UIUDOBean).LoadFromForm(_form);
                (_oUDO as UIUDOBean).LoadToForm(_form);
                // Once the record is loaded, the document rebuilt from the form is written back. A
                // form in view mode stays in view mode, and any other mode becomes OK mode.
                if (_form.Mode != BoFormMode.fm_VIEW_MODE)
                    _form.Mode = BoFormMode.fm_OK_MODE;
                else
                    _form.Mode = BoFormMode.fm_VIEW_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for forms of type "DORBEFEN_CalTemplate", so this handler takes data
        /// events from those forms alone.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CalTemplate";
        }
    }
}
