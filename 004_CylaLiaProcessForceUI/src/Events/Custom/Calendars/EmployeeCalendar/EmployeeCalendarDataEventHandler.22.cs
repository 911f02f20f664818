/*
 * Handles the add, update, delete and load data events of forms whose type is
 * DORBEFEN_EmpCalendar. Before add, update and delete, it builds a new employee calendar document
 * from the form through the factory and checks it. If the check fails or anything throws, it shows
 * a status bar error and cancels the event with SetBubbleEvent(false). The update handlers share
 * tempForm and tempUdo, so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having stored
 * them first. The "Load" user data source is set to "0" before a load and to "3" after an update.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Events.Custom.Calendars.Tasks;
using CylaLia.ProcessForce.UI.MatrixDataBinder;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_EmpCalendar")]
    partial class EmployeeCalendarDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form into a fresh document, then asks LoadToFormBeforeAdd to validate it. A
        /// false result shows the document's ErrorDescription and cancels the add. The form stays
        /// frozen during this work and the finally block unfreezes it on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {

                    form.Freeze(true);
                    // The document is created with an empty key, so all of its data comes from the
                    // form through LoadFromForm.
                    IEmployeeCalendar udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    (udoBean as UIUDOBean).LoadFromForm(form);
                    if (!(udoBean as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoBean.ErrorDescription);
                        form.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                    // An exception cancels the add in the same way as a failed validation, so no
                    // record is added after an error here.
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only exceptions from reading CurrentForm or from the finally block reach this
                // catch, and they propagate unchanged.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, empties the three employee name user data sources. Any failure,
        /// such as a missing data source, is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                }
                catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this keeps the form and the document in shared
        /// fields so OnFormDataUpdateAfter can reload the same document. On success the form stays
        /// frozen until OnFormDataUpdateAfter unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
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
                // The null check avoids a second exception when no form has been stored in
                // tempForm.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses the tempForm and tempUdo fields set by OnFormDataUpdateBefore. Each step has its
        /// own try block, so a failed reload still lets the "Load" flag be set.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Add throws if "Load" already exists and the empty catch ignores that, so the
                    // data source exists after this step either way.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Ends the freeze that OnFormDataUpdateBefore began.
                    tempForm.Freeze(false);
                }
                catch (Exception Ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                }

                try
                {
                    // Marks the form as reloaded after an update. OnFormDataLoadBefore sets the
                    // same flag back to "0".
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false. Otherwise it clears the employee name
        /// fields and lets the delete go ahead. The finally block always unfreezes the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IEmployeeCalendar udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    (udoBean as UIUDOBean).LoadFromForm(form);
                    if (!udoBean.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoBean.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                        try
                        {
                            form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                            form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                            form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                        }
                        catch { }
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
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
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // If "Load" does not exist yet, Item throws and the catch creates it with size
                    // 5 before setting it. OnFormDataUpdateAfter creates the same data source with
                    // size 1.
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

        /// <summary>
        /// Refreshes the form by reading the loaded record into a new document and writing it back
        /// through LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IEmployeeCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                    (calendar as UIUDOBean).LoadFromForm(form);
                    (calendar as UIUDOBean).LoadToForm(form);
                    // Sets the form back to OK mode after the writes, so the freshly loaded record
                    // is shown as unchanged. If an exception occurs, the mode is left as it was.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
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

        /// <summary>
        /// Filters events by form type, so this handler acts only when FormTypeEx equals the same
        /// string as the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
