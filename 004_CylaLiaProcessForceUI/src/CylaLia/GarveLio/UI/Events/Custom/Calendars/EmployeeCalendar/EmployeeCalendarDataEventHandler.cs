/*
 * Validates and refreshes an employee calendar form around its add, update, delete and load data
 * events. Each "before" handler builds a fresh employee calendar document from the factory and
 * fills it from the form. It calls SetBubbleEvent(false) to cancel the action when a check fails
 * or an exception occurs. The update pair shares state: the before handler stores the form and
 * document in tempForm and tempUdo and leaves the form frozen on success, and the after handler
 * writes that document back and unfreezes the form. A "Load" user data source is reset before each
 * load and set again after an update.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.GarveLio.API.Core;
using CylaLia.GarveLio.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.GarveLio.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.GarveLio.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()

        {

        }

        /// <summary>
        /// Runs before an add. The form stays frozen while the document reads it and
        /// LoadToFormBeforeAdd checks it, and the finally block always unfreezes it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IEmployeeCalendar udo = UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                (udo as UIUDOBean).LoadFromForm(frm);
                // A false result means the check failed, so the document's ErrorDescription is
                // shown and the add is cancelled.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_GarveLioForm_AddError", udo.ErrorDescription);
                    frm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Any factory, cast or form error also cancels the add after it is shown and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_GarveLioForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// After an add, the three employee name user data sources are blanked, and any failure,
        /// such as a missing source, is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                frm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                frm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler has no finally block, so on success the form stays
        /// frozen until OnFormDataUpdateAfter runs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so that OnFormDataUpdateAfter reuses
                // this same document instead of rebuilding it from the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // On a failed check the form is unfrozen and the update is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_GarveLioForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_GarveLioForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo for this same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when "Load" already exists, for example after a load event has
                // created it, so that failure is swallowed and the existing source is kept.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            { }
            // Writes the stored document back to the form and releases the freeze left by the
            // before handler. On error the form is still unfrozen and the error is shown, but
            // nothing is cancelled.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_GarveLioForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // The marker is set only after LoadToForm has run, and a failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IEmployeeCalendar udo = UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                (udo as UIUDOBean).LoadFromForm(frm);
                // When CanDelete returns false, its ErrorDescription is shown and the delete is
                // cancelled.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_GarveLioForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {

                    // The name fields are cleared only when the delete is allowed, and a failure
                    // here does not cancel it.
                    try
                    {
                        frm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        frm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        frm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch
                    { }
                }
            }
            catch (Exception e)
            {

                StatusBarTools.DisplayErrorMessage("DORBEFEN_GarveLioForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                // Resets the "Load" marker to "0" before a record is loaded into the form.
                frm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                // When Item throws because the source does not exist yet, it is created with size
                // 5 and then set.
                frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                frm.DataSources.UserDataSources.Item("Load").Value = "0";
            }


        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);

                // The document is read from the newly loaded form and written straight back, so
                // its LoadToForm logic runs on every loaded record.
                IEmployeeCalendar udo = UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                    (udo as UIUDOBean).LoadFromForm(frm);
                    (udo as UIUDOBean).LoadToForm(frm);
                // Returns the form to OK mode after LoadToForm's writes, so the loaded record is
                // shown as unchanged.
                frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are shown and registered, but nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_GarveLioForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_EmpCalendar are handled here, matching the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
