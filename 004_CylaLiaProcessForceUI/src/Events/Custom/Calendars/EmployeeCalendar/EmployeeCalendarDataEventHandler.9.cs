/*
 * Runs the business-data events (add, update, delete, load) of the "DORBEFEN_EmpCalendar" form
 * through an employee calendar document from UdoFactoryClass. Each "before" check copies the form
 * into a new document with LoadFromForm, asks it to approve the action, and on refusal or
 * exception shows a status bar error and calls SetBubbleEvent(false). An update needs
 * OnFormDataUpdateBefore to run before OnFormDataUpdateAfter, because the before step stores the
 * form and document in tempForm and tempUdo and the after step reloads the form from them. The
 * "Load" user data source is set to "0" before a load and to "3" after an update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Base;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// If LoadToFormBeforeAdd returns false, the document's ErrorDescription is shown and the
        /// add is not let through. The finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cSwathCalendarHeader) as API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    currentForm.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Clears the three employee name user data sources after a record is added. The empty
        /// catch ignores a failure, for example when a source is missing from the form.
        /// </summary>
        public override void OnFormDataAddAfter(
          ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch { }
            return;
        }

        /// <summary>
        /// Unlike the add and delete handlers there is no finally block. On success the form stays
        /// frozen until OnFormDataUpdateAfter unfreezes it, so only the failure paths unfreeze it
        /// here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo keep the form and the document for OnFormDataUpdateAfter,
                // which reads them instead of its own businessObjectInfo.
                var currentForm = tempForm = businessObjectInfo.CurrentForm;
                currentForm.Freeze(true);

                var udo = tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cSwathCalendarHeader) as API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", udo.ErrorDescription);
                    currentForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                businessObjectInfo.CurrentForm.Freeze(false);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Reloads the stored form from the document built in OnFormDataUpdateBefore and ends the
        /// freeze begun there. If no update-before ran first, tempForm or tempUdo may be null or
        /// stale.
        /// </summary>
        public override void OnFormDataUpdateAfter(
          ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source whose name already exists throws. The empty catch lets
                // this step create "Load" only when it is missing.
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
                // The form is unfrozen on failure too, so a LoadToForm error cannot leave it
                // frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
            return;
        }

        /// <summary>
        /// Deletion goes ahead only when CanDelete returns true. The employee name sources are
        /// cleared only in that case, so a refused delete leaves them unchanged.
        /// </summary>
        public override void OnFormDataDeleteBefore(
          ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cSwathCalendarHeader) as API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        currentForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        currentForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        currentForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch { }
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
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Item throws when "Load" does not exist. The catch then creates it with length 5 and sets
        /// it to "0", so after this method the source always holds "0" unless the Add itself fails.
        /// </summary>
        public override void OnFormDataLoadBefore(
          ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            return;
        }

        /// <summary>
        /// Rebuilds the document from the loaded form and writes it back to the form. Load errors
        /// are reported but not cancelled, because nothing calls SetBubbleEvent here.
        /// </summary>
        public override void OnFormDataLoadAfter(
          ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cSwathCalendarHeader) as API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar;
                (udo as API.Core.UIUDOBean).LoadFromForm(currentForm);
                (udo as API.Core.UIUDOBean).LoadToForm(currentForm);
                // The mode is set after LoadToForm, so the form shows as unchanged (OK mode)
                // rather than as edited by the values just written.
                currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }


        /// <summary>
        /// Returns true only for events whose FormTypeEx is "DORBEFEN_EmpCalendar", so this handler
        /// acts on the employee calendar form and no other.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
