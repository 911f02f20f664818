/*
 * Handles data events for forms of type DORBEFEN_EmpCalendar by running an employee calendar
 * document object around each add, update, delete and load. Each before-handler builds a fresh
 * document from the factory and fills it from the form, then runs its check. On failure it shows a
 * status-bar error, registers it and sets the bubble flag false. Update is split across two
 * events: the before-handler stores the form and document in the shared fields tempForm and
 * tempUdo, and the after-handler reuses them, so UpdateBefore must run first. The user data source
 * Load is set to 0 before a load and to 3 after an update reload.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public EmployeeCalendarDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new document is created per event with an empty key and filled from the
                    // form's current values, so nothing carries over from earlier events here.
                    IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoEmployeeCalendar) as IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // A false result means the document rejects the add, and its ErrorDescription
                    // then holds the reason shown to the user.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        form.Freeze(false);
                        // With the bubble flag false, the add does not go on to be saved.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // An exception is both shown and registered with the exception handler, and
                    // the add is cancelled just as for a failed check.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on every path, so the form is unfrozen even when the factory or the
                    // load from the form throws.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Clears the three OECL_Emp sources after a successful add; an exception from
                    // any one is swallowed and leaves the sources after it uncleared.
                    form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                }
                catch
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields because OnFormDataUpdateAfter does not rebuild the document and
                // reads both back from here.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoEmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Same check as for add, but for update; the form stays frozen on success until
                // the after-event releases it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // The null-conditional covers tempForm never having been set when reading
                // CurrentForm throws.
                tempForm?.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds the Load source with size 1; any exception, such as one from a source
                    // that already exists, is ignored and the existing source is kept.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                // Freeze is released on both the success and the failure branch, because the
                // freeze taken in OnFormDataUpdateBefore is otherwise released only when that
                // check fails or throws.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // LoadToForm writes the document kept from the before-event back into the form
                    // after the update.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    // Errors here are shown and registered only; this after-handler never changes
                    // the bubble flag.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Set to 3 whether or not LoadToForm succeeded, because this block runs after
                    // both branches.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoEmployeeCalendar) as IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // CanDelete decides whether the delete proceeds, and the three OECL_Emp
                    // sources are cleared only when it allows it.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                        catch
                        {
                        }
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
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Resets Load to 0 before the record loads; if the lookup throws, the source
                    // is created with size 5 and then set.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoEmployeeCalendar) as IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Forcing OK mode after LoadToForm means the values it writes do not leave the
                    // form in another mode.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    // Load errors are reported only; the event is not cancelled.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Events from any other form type return false and are not handled here.
                bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
                return result;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
