/*
 * Handles data events of the employee calendar form: for each add, update, delete and load it
 * builds an employee calendar document through UdoFactoryClass, fills it from the form, and uses
 * it to check the form or write values back into it. When a check fails or an exception is thrown,
 * the before-handlers show a status bar message and call SetBubbleEvent(false) so the operation
 * does not go ahead; the exception cases also register the error. Update is split over two calls
 * that share the tempForm and tempUdo fields. The after-handler reuses what the before-handler
 * stored, so it depends on that earlier call. A "Load" user data source is set to "0" before each
 * load and to "3" after each update.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Exceptions;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_EmpCalendar")]
    partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The document reads the form, then LoadToFormBeforeAdd gives a pass or fail result. A
        /// false result or any exception cancels the add, with the document's ErrorDescription or
        /// the exception message shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IEmployeeCalendar udo =
                    UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes) ProcessForceObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                ((udo as UIUDOBean)).LoadFromForm(form);
                if (!((udo as UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        udo.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                    ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, including a cancelled add, so the form is unfrozen even
                // after an exception.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an add, clears the three employee name user data sources. If any of them is
        /// missing, Item throws and the empty catch ignores it, so the rest of the clearing is
        /// skipped silently.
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
        /// The form and document go into fields instead of locals because OnFormDataUpdateAfter
        /// needs them. On success the form is not unfrozen here; it stays frozen until the
        /// after-handler runs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty,
                                (ObjectTypes)ProcessForceObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm);
                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // tempForm is null if the exception came before any form was ever stored.
                if (tempForm != null)
                    tempForm.Freeze(false);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document captured before the update back into the form through LoadToForm,
        /// then unfreezes the form that the before-handler left frozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when a "Load" source already exists, and the empty catch lets the
                // existing one be used. Here it is created with size 1, while the load handler
                // uses size 5.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            try
            {
                ((tempUdo as UIUDOBean)).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Marks the form as just updated; OnFormDataLoadBefore resets the value to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch
            {
            }
        }

        /// <summary>
        /// CanDelete on the document filled from the form decides whether the delete proceeds. If
        /// it does, the employee name fields are cleared first, and a failure while clearing them
        /// does not stop the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IEmployeeCalendar udo =
                    UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes) ProcessForceObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                        udo.ErrorDescription);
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
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                    ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Item throws when "Load" does not exist yet. The catch then creates it and sets "0", so
        /// the first load on a form also ends with the flag at "0".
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
        /// After a record loads, fills a new document from the form and writes it back. The form is
        /// then set to OK mode after LoadToForm has written its values. Errors are reported but not
        /// rethrown, and the form is unfrozen in every case.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IEmployeeCalendar udo =
                    UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)ProcessForceObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                ((udo as UIUDOBean)).LoadFromForm(form);
                ((udo as UIUDOBean)).LoadToForm(form);
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",
                    ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
            
        }


        /// <summary>
        /// Only events from forms of the type named in the EnableEvent attribute are handled; all
        /// others are passed over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }

}
