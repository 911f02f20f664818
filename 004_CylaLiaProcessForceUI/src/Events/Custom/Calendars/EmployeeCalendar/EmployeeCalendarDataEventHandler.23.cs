/*
 * Handles the SAP Business One add, update, delete and load data events of the employee calendar
 * form. Before a change it creates an employee calendar document from the factory, fills it from
 * the form, and cancels the event when the document's check fails or an exception is thrown.
 * Update is split across two events: the before handler keeps the form and document in tempForm
 * and tempUdo, and the after handler reuses them, so the before handler must run first. A "Load"
 * user data source is set to "0" before a load and to "3" after an update. The three OECL_Emp name
 * fields are cleared after an add and before an allowed delete.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// Subscribes to data events of form type "DORBEFEN_EmpCalendar"; HandleEvent applies the same
    /// filter.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    [Log]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repainting while the document reads and writes the form. The
                // finally block unfreezes it on every path, so the extra unfreeze in the rejection
                // branch runs twice.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result rejects the add. SetBubbleEvent(false) cancels it, and
                // ErrorDescription supplies the text shown in the status bar.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch(Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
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
                // Any failure is swallowed so that a completed add is never reported as an error.
                // If one data source is missing, the fields after it are skipped.
                form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = ""; 
                form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in shared fields because OnFormDataUpdateAfter
                // reloads the form from them. After a successful check the form stays frozen, and
                // the after handler unfreezes it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
                // The null-conditional covers an exception thrown before tempForm was ever
                // assigned.
                tempForm?.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure the "Load" source exists before it is set below. Any failure here is
                // ignored, so the reload still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            // Writes the document built in OnFormDataUpdateBefore back to the form. Both branches
            // unfreeze, which balances the Freeze(true) left by the before handler.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch(Exception Ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            try
            {
                // Sets the flag to "3" after the reload. OnFormDataLoadBefore later resets it to
                // "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch
            {
            }
        }
       
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                // If CanDelete returns false, the delete is cancelled and the name fields are left
                // unchanged. If it returns true, the fields are cleared before the delete goes
                // through.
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
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" does not exist yet. The catch then creates it with size
                // 5 and sets "0". An exception inside the catch is not handled here.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Reads the loaded record into the document and writes it back to the form. The
                // mode is then forced to OK so those writes do not leave the form in a changed
                // mode.
                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // The load itself is not cancelled here. The error is only shown and registered,
                // and the form is still unfrozen.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for an exact, case-sensitive match on the same form type named in
            // the EnableEvent attribute. Events from every other form are not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
