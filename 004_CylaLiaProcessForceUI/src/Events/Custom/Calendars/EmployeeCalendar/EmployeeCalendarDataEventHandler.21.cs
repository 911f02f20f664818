/*
 * Handles SAP Business One data events for the DORBEFEN_EmpCalendar form, routing add, update,
 * delete and load through an employee calendar UDO created by UdoFactoryClass. Each before-handler
 * copies the form into a fresh UDO with LoadFromForm and asks it to validate; a failed check shows
 * a status bar message and cancels the action. Update is split across two events that share the
 * tempForm and tempUdo fields, so UpdateBefore must run before UpdateAfter on the same form. The
 * add, delete and load-after handlers release the freeze in a finally block, while update keeps
 * the form frozen from UpdateBefore until UpdateAfter.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Events.Custom;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new UDO is built on every add, so no state carries over from earlier
                    // events; the form is the only input.
                    var udo =
                        UdoFactoryClass.CreateDocument("", ObjectTypes.otEmployeeCalendar) as
                            IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd both validates and can write values back to the form; a
                    // false result leaves the reason in ErrorDescription.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        form.Freeze(false);
                        // Setting the bubble flag to false cancels the add in the SAP Business One
                        // UI API, so the record is not saved.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // Any exception during validation also cancels the add, so a failing factory
                    // or form read never lets an unchecked record through.
                    SetBubbleEvent(false);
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
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // After a successful add the three OECL_Emp user data sources are blanked;
                    // they are not bound to the document, so nothing else clears them. A missing
                    // source is ignored by the empty catch.
                    form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                }
                catch
                { }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and UDO go into fields rather than locals because
                    // OnFormDataUpdateAfter reuses both after the save.
                    tempForm = businessObjectInfo.CurrentForm;
                    // On success the form stays frozen here; OnFormDataUpdateAfter unfreezes it
                    // after refreshing, so the user never sees a half-updated form.
                    tempForm.Freeze(true);
                    tempUdo =
                        UdoFactoryClass.CreateDocument("", ObjectTypes.otEmployeeCalendar) as
                            IEmployeeCalendar;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
                    // The null check covers a failure in reading CurrentForm itself, when tempForm
                    // may not hold this event's form.
                    tempForm?.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds the Load source when the form does not have one yet; any failure, such
                    // as an existing source, is ignored and the next steps go on.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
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
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Sets Load to 3 once the refresh is done; failures here are ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";

                }
                catch
                {

                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                        UdoFactoryClass.CreateDocument("", ObjectTypes.otEmployeeCalendar) as
                            IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // Unlike add and update, delete only asks the UDO whether removal is allowed
                    // and writes nothing back to the form.
                    if (!(udo.CanDelete()))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // The three OECL_Emp sources are cleared only when deletion is
                            // allowed, so a refused delete leaves the shown employee values
                            // intact.
                            form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                            form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                            form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                        }
                        catch
                        { }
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
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Resets Load to 0 before every load; if Item fails because the source does
                    // not exist, the catch creates it with length 5 and sets it to 0.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                   
                }
                catch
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                        UdoFactoryClass.CreateDocument("", ObjectTypes.otEmployeeCalendar) as
                            IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Setting OK mode afterwards keeps the form in OK mode even though LoadToForm
                    // has written values into it.
                    form.Mode = BoFormMode.fm_OK_MODE;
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Restricts this handler to the DORBEFEN_EmpCalendar form type; any other form
                // returns false and is not handled here.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
