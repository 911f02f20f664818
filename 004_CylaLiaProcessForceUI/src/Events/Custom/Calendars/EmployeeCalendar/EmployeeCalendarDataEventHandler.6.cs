/*
 * Handles the SAP Business One data events of the employee calendar form by building an employee
 * calendar UDO from the factory, filling it from the form with LoadFromForm and then letting it
 * check or refill the form. Each add, update and delete is cancelled, with a status bar error,
 * when the UDO refuses or an exception is thrown. Update is split across two events: the "before"
 * handler stores the form and UDO in the tempForm and tempUdo fields and leaves the form frozen,
 * and the "after" handler reuses both and unfreezes it. Load events keep a "Load" user data source
 * on the form at "0" before a load.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    using System;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;

    [EnableEvent("DORBEFEN_EmpCalendar")]
    partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new record before it is saved; a false result from LoadToFormBeforeAdd means
        /// the UDO rejected the data and its ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var employeeCalendarUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                ((UIUDOBean)employeeCalendarUdo).LoadFromForm(form);
                if (!((UIUDOBean)employeeCalendarUdo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", employeeCalendarUdo.ErrorDescription);
                    form.Freeze(false);
                    // Clearing the bubble flag makes the SDK cancel the pending add, so nothing is
                    // written.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, so the form is never left frozen even when the UDO throws.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Clears the three employee name user data sources once the record is added, so the next
        /// new record starts with empty names; a missing data source is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch
            {
                //Has to ignore
            }
        }

        /// <summary>
        /// There is no finally block here, so on success the form stays frozen until
        /// OnFormDataUpdateAfter unfreezes it; only the failure paths unfreeze it at once.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field because OnFormDataUpdateAfter has to work on this same form and
                // UDO.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The exception may come before tempForm is set in this call, so it is checked
                // before unfreezing.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo during the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws if "Load" already exists (for example after OnFormDataLoadBefore
                // created it), and that exception is swallowed, so the data source exists either
                // way.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Failures are ignored so that setting this marker can never turn a successful
                // update into an error.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch
            { }
        }

        /// <summary>
        /// Asks the UDO through CanDelete whether the record may be removed and cancels the delete
        /// otherwise.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var employeeCalendarUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                ((UIUDOBean)employeeCalendarUdo).LoadFromForm(form);
                if (!((IUDOBean)employeeCalendarUdo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", employeeCalendarUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // The name fields are cleared only when the delete is allowed; a missing
                        // data source is ignored.
                        form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Sets "Load" to "0" before each load, and creates it with length 5 on the first load,
        /// when Item throws because it does not exist yet.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Round-trips the loaded record through the UDO so that the UDO's own form filling runs
        /// after the standard load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var employeeCalendarUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                ((UIUDOBean)employeeCalendarUdo).LoadFromForm(form);

                ((UIUDOBean)employeeCalendarUdo).LoadToForm(form);

                // Refilling the form can switch it into update mode; forcing OK mode shows the
                // just-loaded record as unchanged.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezes even after an error; unlike the other handlers, a load error does not
                // clear the bubble flag.
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_EmpCalendar form type is handled, which matches the EnableEvent
            // attribute on the class.
            var handeledForm = businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
            return handeledForm;
        }
    }
}
