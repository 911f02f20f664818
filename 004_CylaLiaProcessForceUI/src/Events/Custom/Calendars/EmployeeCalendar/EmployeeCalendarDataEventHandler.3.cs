/*
 * Runs the data events of the employee calendar form, filtered by HandleEvent to forms whose type
 * is DORBEFEN_EmpCalendar. Before add, update and delete, it builds a fresh employee calendar
 * object from the form's contents and checks it; if the check fails, it shows the error and calls
 * SetBubbleEvent(false) to stop the action. The update handlers share the tempForm and tempUdo
 * fields, so update-before must run before update-after. After load, it rebuilds the object and
 * writes it back to the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while the object reads and writes its
                // fields; the finally block always unfreezes it.
                form.Freeze(true);
                // The factory gets an empty string and the employee calendar object type, so this
                // is a new, unsaved object that only carries what LoadFromForm copies into it.
                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OEmployeeCalendar) as IEmployeeCalendar;
                ((UIUDOBean)udo).LoadFromForm(form);

                // A false result means the check failed, and the add is blocked with the object's
                // ErrorDescription as the message.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception also blocks the add, so a failed check and a crash both leave the
                // record unsaved.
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
        /// Clears the three employee name fields after a successful add, so the next entry starts
        /// empty; a missing data source is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch { }
        }

        /// <summary>
        /// Unlike the add path, a successful check leaves the form frozen; update-after unfreezes
        /// it after writing tempUdo back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because OnFormDataUpdateAfter reuses this
                // form and object.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OEmployeeCalendar) as IEmployeeCalendar;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // tempForm may still be null if reading CurrentForm threw, hence the check before
                // unfreezing.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo set by update-before; the empty catch lets the Add fail
        /// quietly when "Load" already exists.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            { }

            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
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
                // Sets the "Load" flag to "3" once the update has been handled; failures are
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch
            { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OEmployeeCalendar) as IEmployeeCalendar;
                ((UIUDOBean)udo).LoadFromForm(form);
                // CanDelete decides whether the record may go; on false, the delete is blocked and
                // the object's ErrorDescription is shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
                else
                {
                    try
                    {
                        // These name fields are cleared only when the delete is allowed.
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
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Resets "Load" to "0" before each load. If Item throws because the data source
                // does not exist yet, the catch creates it with length 5 and then sets it.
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
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // The object is filled from the loaded form and written straight back, so the form
                // shows what the object fills in from the stored data.
                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OEmployeeCalendar) as IEmployeeCalendar;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                // Setting OK mode after writing back keeps those changes from marking the form as
                // modified.
                form.Mode = BoFormMode.fm_OK_MODE;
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
            // Only this exact form type is handled; every other form's data events are passed
            // over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
