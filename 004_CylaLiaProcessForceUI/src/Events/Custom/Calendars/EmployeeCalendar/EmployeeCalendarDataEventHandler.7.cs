/*
 * Handles the data events of the form type matched in HandleEvent. Before add, update and delete,
 * and after load, it builds an employee calendar document with the factory and reads it from the
 * form. When the document's check fails or an exception occurs, the operation is cancelled with
 * SetBubbleEvent(false). Before-update keeps the form and the document in the tempForm and tempUdo
 * fields, and after-update reuses them, so it depends on before-update having run first for the
 * same form. The three OECL_Emp user data sources are cleared after add and before a permitted
 * delete. The Load user data source is set to 0 before load and to 3 after update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    [PostSharp.Patterns.Diagnostics.Log]
    partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is created with an empty string as the first factory argument, and
                // its values come from the current form before it is checked.
                var UdoObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                (UdoObject as UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, the add is stopped: the message comes
                // from the document's ErrorDescription, and turning bubbling off keeps the form
                // from going on.
                if (!(UdoObject as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)UdoObject).ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Any exception also cancels the add, and the finally block unfreezes the form on
                // every path.
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The three fields are cleared in order, and an error from Item is ignored. If one
                // data source is missing, the assignments after it are skipped.
                try
                {
                    form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // works on this same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // If the check returns false, the update is cancelled and the form is unfrozen
                // here. If it succeeds, the form stays frozen until OnFormDataUpdateAfter
                // unfreezes it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check covers an exception raised before any form was stored in
                // tempForm.
                if (tempForm != null)
                    tempForm.Freeze(false);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any error from adding the Load data source is ignored, so the assignment to
                    // Load below runs only if the source exists.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                // Writes the document captured before the update back to the form and ends the
                // freeze begun in OnFormDataUpdateBefore. On error the form is still unfrozen and
                // the error is reported without being rethrown.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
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
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var UdoObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                (UdoObject as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled and the name fields keep
                // their values.
                if (!((IUDOBean)UdoObject).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)UdoObject).ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    // The name fields are cleared only when the delete may go ahead, and any error
                    // from a missing data source is ignored.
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
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // This runs on every path, including the cancelled ones, and ends the freeze begun
                // above.
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    // If Item throws because Load is absent, the catch creates it as a short
                    // number of size 5 and then sets it to 0.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is rebuilt from the form just loaded and then written back to it.
                // After that, the form is set to OK mode.
                var UdoObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (UdoObject as UIUDOBean).LoadFromForm(form);
                (UdoObject as UIUDOBean).LoadToForm(form);
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                // Load errors are reported and logged only, because the load has already happened
                // and SetBubbleEvent is not called here.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the form type DORBEFEN_EmpCalendar, the same one named in EnableEvent, is
            // handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
