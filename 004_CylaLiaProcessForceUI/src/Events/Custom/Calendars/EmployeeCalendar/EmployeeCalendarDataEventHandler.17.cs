/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_EmpCalendar", routing add,
 * update, delete and load through an employee calendar business object that the factory creates.
 * Each handler freezes the form, creates the object and fills it from the form, then either
 * validates it or writes it back to the form. A failed check shows a status bar error and sets the
 * bubble event to false, which cancels the operation. Update is split across two events: the
 * before handler stores the form and object in tempForm and tempUdo, and the after handler reuses
 * them, so it depends on the before handler having run first. A "Load" user data source is set to
 * "0" before a load and to "3" after an update.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// The form type id here is the same one that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, showing the object's
        /// ErrorDescription. Any exception also cancels the add and is registered. The finally
        /// block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otEmployeeCalendar) as IEmployeeCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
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
        /// After a successful add, clears the three employee name user data sources so the form
        /// shows no names from the added record. If a data source is missing, the empty catch
        /// ignores the error.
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
        /// Unlike add, this handler has no finally block. When the check passes, the form stays
        /// frozen until OnFormDataUpdateAfter unfreezes it with the same stored tempForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otEmployeeCalendar) as IEmployeeCalendar;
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
                SetBubbleEvent(false);
                // tempForm can still be null here if the exception was thrown before it was
                // assigned for the first time.
                if (tempForm != null)
                    tempForm.Freeze(false);

            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Creates the "Load" data source. If it already exists, for example from
                // OnFormDataLoadBefore, Add throws and the empty catch ignores it.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            // Writes the object kept from OnFormDataUpdateBefore back into the form, then releases
            // the freeze that was set there. The catch block also unfreezes the form.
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
                // Marks the update as finished by setting the flag to "3", compared with the "0"
                // that is set before a load.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        /// <summary>
        /// Asks the object whether it can be deleted and cancels the delete with its
        /// ErrorDescription if not. Otherwise it clears the employee name fields before the delete
        /// goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otEmployeeCalendar) as IEmployeeCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as IUDOBean).CanDelete())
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Resets the flag to "0". If the data source is missing, Item throws, so the catch
            // creates it with length 5 and then sets it.
            try{form.DataSources.UserDataSources.Item("Load").Value = "0";}catch{
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Rebuilds the object from the loaded form and writes it back. It then sets OK mode so the
        /// form counts as unchanged after this programmatic refill.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otEmployeeCalendar) as IEmployeeCalendar;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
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

        /// <summary>
        /// Only forms whose FormTypeEx equals "DORBEFEN_EmpCalendar" are handled; all other forms
        /// are left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
