/*
 * Ties the employee calendar document to its form across add, update, delete and load. Each
 * handler creates a blank calendar through the factory, fills it from the form, and lets it
 * validate or write values back. A failed add, update or delete check shows a status-bar error and
 * cancels the action with SetBubbleEvent(false). Update spans two events: the before-update
 * handler stores the form and calendar in tempForm and tempUdo, which the after-update handler
 * reuses, so it depends on the before handler having run first.
 */
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new record before it is saved. If LoadToFormBeforeAdd returns false, the add
        /// is cancelled and the calendar's ErrorDescription is shown. The finally block unfreezes
        /// the form on every path, including exceptions.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(_form);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(_form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    _form.Freeze(false);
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
                _form.Freeze(false);
            }
        }

        /// <summary>
        /// Clears the three employee name user data sources. If one is missing, the exception is
        /// swallowed and the fields after it are left as they were.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                _form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                _form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch
            {
            }
        }

        /// <summary>
        /// This handler has no finally block, so it unfreezes the form only on failure. On success
        /// the form stays frozen until OnFormDataUpdateAfter unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The null check covers an exception raised before tempForm was first assigned.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo from OnFormDataUpdateBefore. The calendar read before the
        /// update is written back to the form, and "Load" is then set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The empty catch ignores the failure when a "Load" data source already exists,
                // for example one created by the load handler.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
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
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch
            {
            }

        }

        /// <summary>
        /// Asks the calendar whether it may be deleted, and a refusal cancels the delete with its
        /// ErrorDescription. The early return still passes through finally, so the form is
        /// unfrozen.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(_form);

                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
                try
                {
                    // The name fields are cleared only after deletion has been allowed, and a
                    // missing data source is ignored.
                    _form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    _form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    _form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                }
                catch
                {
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
                _form.Freeze(false);
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before a record loads. If the Item lookup throws, the data source
        /// is created first and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                _form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                _form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Refreshes the form from the loaded record through the calendar and then switches to OK
        /// mode. Errors are shown and logged but do not cancel the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(_form);
                (udo as API.Core.UIUDOBean).LoadToForm(_form);
                _form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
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
        /// Only events from the employee calendar form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";

        }
    }
}
