/*
 * Handles the add, update, delete and load data events of the employee calendar form. Each event
 * builds a new employee calendar document from the factory, fills it from the form, and then runs
 * a check on it or writes its values back. When a before-event check fails or throws, the error is
 * shown on the status bar and the bubble flag is set to false. The form is frozen while this work
 * runs. Updates span two events: OnFormDataUpdateBefore stores the form and document in tempForm
 * and tempUdo, and OnFormDataUpdateAfter reuses them and releases the freeze.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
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
        /// Runs before an add. LoadToFormBeforeAdd on a document read from the form decides whether
        /// the add may go on. A false result shows the document's ErrorDescription and sets the
        /// bubble flag to false.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze stops the form from redrawing while the document reads and writes its
                // fields, and the finally block releases it on every path.
                form.Freeze(true);
                var calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptEmployeeCalendar) as IEmployeeCalendar;
                (calendar as UIUDOBean).LoadFromForm(form);
                if (!(calendar as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", calendar.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Empties the three OECL_Emp user data sources after the add. Any error here, such as a
        /// data source that does not exist, is swallowed so the completed add is not reported as
        /// failed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch { }
        }

        /// <summary>
        /// Unlike add and delete, this keeps the form and document in tempForm and tempUdo and
        /// leaves the form frozen on success, because OnFormDataUpdateAfter reuses both and
        /// unfreezes it. A failed check or an exception unfreezes the form here instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptEmployeeCalendar) as IEmployeeCalendar;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // The ?. covers the case where the exception came before tempForm was ever
                // assigned and it is still null.
                tempForm?.Freeze(false);
            }
        }

        /// <summary>
        /// Relies on the tempForm and tempUdo set by the matching OnFormDataUpdateBefore, and
        /// writes that document back to the form with LoadToForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Errors from this Add are ignored, so a "Load" source that already exists, for
                // example one created in OnFormDataLoadBefore, is kept as it is.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets "Load" to "3" once the update has been written back, while
                // OnFormDataLoadBefore resets it to "0". Failures are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        /// <summary>
        /// Before a delete, CanDelete is called on the document built from the form. A refusal
        /// shows the document's ErrorDescription and stops the delete. Otherwise the three OECL_Emp
        /// user data sources are emptied first.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptEmployeeCalendar) as IEmployeeCalendar;
                (calendar as UIUDOBean).LoadFromForm(form);
                if (!calendar.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", calendar.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Sets "Load" to "0" before data is loaded. If Item throws because the source does not
        /// exist, the catch creates it as a short number of size 5 and then sets it. An error
        /// inside that catch is not handled here.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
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
        /// After a load, the document is rebuilt from the form and written back so its own values
        /// are what the form displays.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptEmployeeCalendar) as IEmployeeCalendar;
                (calendar as UIUDOBean).LoadFromForm(form);
                (calendar as UIUDOBean).LoadToForm(form);
                // Setting OK mode after those writes stops the form from staying in an edited
                // state as if the user had changed it.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_EmpCalendar" are handled; every other form's data events
            // are passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
