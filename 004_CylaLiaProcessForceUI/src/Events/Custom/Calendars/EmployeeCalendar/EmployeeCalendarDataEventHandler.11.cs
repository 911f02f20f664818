/*
 * Handles data events for the employee calendar form. Before add, update and delete, it builds an
 * employee calendar object from the form's fields and runs that object's check. When the check
 * fails or throws, it shows a status bar error and cancels the event through
 * SetBubbleEvent(false). After an add, and before a permitted delete, it blanks three employee
 * name user data sources. Update is split across two calls that share the form and object through
 * fields, so OnFormDataUpdateBefore has to run before OnFormDataUpdateAfter.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Data;
using CylaLia.Core.UI.Events.MenuEvents;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.FormEx;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a new object and fills it from the form, then asks LoadToFormBeforeAdd whether
        /// the add may go on. A false result or any exception cancels the add. The finally block
        /// releases the freeze on every path, including the early return.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IEmployeeCalendar udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oEmployeeCalednar) as IEmployeeCalendar;
                ((object)udo as UIUDOBean).LoadFromForm(form);
                // When the check returns false, the object's ErrorDescription is shown as the
                // reason and the add is stopped.
                if (!((object)udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                    return;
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
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Clears the three employee name sources after the record is added. Any exception from
        /// these assignments is swallowed, so a failure here never reports an error for an add that
        /// already succeeded.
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
            catch
            {
            }
        }

        /// <summary>
        /// These hold the form and object between OnFormDataUpdateBefore and OnFormDataUpdateAfter.
        /// Each update-before call overwrites them, so the after handler works on whatever the
        /// latest before call stored.
        /// </summary>
        private IEmployeeCalendar tempUdo;
        private Form tempForm;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // Unlike add and delete, this method has no finally block. The freeze set here is
                // released in OnFormDataUpdateAfter, or earlier on the failed-check and exception paths.
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oEmployeeCalednar) as IEmployeeCalendar;
                ((object)tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result shows the object's ErrorDescription, unfreezes the form and
                // cancels the update. In that case the stored object stays as loaded from the
                // form.
                if (!((object)tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reloads the form from the object stored by OnFormDataUpdateBefore and ends by setting
        /// the "Load" source to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from this add is ignored. This lets the assignment at the end work
                // whether the source was just created or already existed.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // The freeze set in OnFormDataUpdateBefore is released here on both success and
            // failure. A failure in LoadToForm is reported, but the update is not cancelled.
            try
            {
                ((object)tempUdo as UIUDOBean).LoadToForm(tempForm);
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
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills a new object from the form and lets CanDelete decide. A false result shows the
        /// object's ErrorDescription and cancels the delete. A true result blanks the employee name
        /// sources before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IEmployeeCalendar udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oEmployeeCalednar) as IEmployeeCalendar;
                ((object)udo as UIUDOBean).LoadFromForm(form);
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
                        // Exceptions from clearing these sources are swallowed, so they never
                        // block a delete that CanDelete has allowed.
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
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before a record loads. If looking up the source throws, the source
        /// is created with size 5 and then set. Exceptions from that fallback are not caught here.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After a record loads, fills an object from the form and writes it back through
        /// LoadToForm. Errors are shown and registered, but the load itself is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IEmployeeCalendar udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.oEmployeeCalednar) as IEmployeeCalendar;
                ((object)udo as UIUDOBean).LoadFromForm(form);
                ((object)udo as UIUDOBean).LoadToForm(form);
                // Puts the form back into OK mode after LoadToForm has written values into it.
                form.Mode = BoFormMode.fm_OK_MODE;
                return;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_EmpCalendar" are handled; events from all other forms are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
