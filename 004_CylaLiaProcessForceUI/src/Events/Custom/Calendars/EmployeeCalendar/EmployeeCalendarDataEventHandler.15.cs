/*
 * Runs validation and refresh logic around add, update, delete and load data events for forms of
 * type "DORBEFEN_EmpCalendar", which are the only forms HandleEvent accepts. Each handler takes
 * the form from the event info, builds a fresh employee calendar object through the UDO factory
 * and fills it from the form with LoadFromForm. Before-events then ask that object to validate or
 * prepare the form, and after-events ask it to write values back. A failed check or an exception
 * shows a status bar message and calls SetBubbleEvent(false) to cancel the action. The load and
 * update handlers share a user data source named "Load": it is set to "0" before a load and "3"
 * after an update.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{

    /// <summary>
    /// The attribute registers this handler for the employee calendar form type, and HandleEvent
    /// compares FormTypeEx against the same string.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        #region IFormDataEvents implementation
        /// <summary>
        /// Validates a new record before it is saved: the form contents are copied into a new
        /// calendar object, whose LoadToFormBeforeAdd result decides whether the add may go on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form userObjectForm = businessObjectInfo.CurrentForm;
                try
                {
                    userObjectForm.Freeze(true);

                    // A new object is created for each event, so nothing carries over between
                    // handlers and the form is its only source of data.
                    var udoObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEC) as IEmployeeCalendar;

                    ((UIUDOBean)udoObject).LoadFromForm(userObjectForm);

                    if (!((UIUDOBean)udoObject).LoadToFormBeforeAdd(userObjectForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoObject.ErrorDescription);
                        userObjectForm.Freeze(false);
                        // Cancelling the bubble stops the add, so the record is not written when
                        // validation fails.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are shown to the user, registered with the exception handler and
                    // also cancel the add, so a failure never lets a half-checked record through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The finally block unfreezes the form on every path, including after an
                    // exception.
                    userObjectForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, the three employee name user data sources are cleared so the
        /// next entry does not show the previous employee's names. Any failure here, such as a
        /// missing data source, is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form userObjectForm = businessObjectInfo.CurrentForm;
                try
                {
                    userObjectForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    userObjectForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    userObjectForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                }
                catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors the add check, using LoadToFormBeforeUpdate instead. A false result or an
        /// exception cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var userObjectForm = businessObjectInfo.CurrentForm;
                // The freeze happens before the inner try, so the exception path below must
                // unfreeze the form itself because there is no finally block.
                userObjectForm.Freeze(true);

                try
                {
                    var udoObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEC) as IEmployeeCalendar;

                    ((UIUDOBean)udoObject).LoadFromForm(userObjectForm);

                    if (!((UIUDOBean)udoObject).LoadToFormBeforeUpdate(userObjectForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", udoObject.ErrorDescription);
                        userObjectForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // The form is unfrozen first so it is redrawn before the error message is
                    // shown.
                    userObjectForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After an update, rebuilds the object from the saved form and writes its values back with
        /// LoadToForm. An error in that write is reported but does not cancel anything.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var userObjectForm = businessObjectInfo.CurrentForm;

                try
                {
                    #region create temporary data source to load after update
                    try
                    {
                        // Creates the "Load" source with length 1 when needed. Any failure, such
                        // as the source already existing after an earlier load, is swallowed, so
                        // the later Item lookup finds whichever copy exists.
                        userObjectForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch
                    {
                    }
                    #endregion

                    var udoObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEC) as IEmployeeCalendar;

                    ((UIUDOBean)udoObject).LoadFromForm(userObjectForm);
                    try
                    {

                        ((UIUDOBean)udoObject).LoadToForm(userObjectForm);
                        userObjectForm.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        userObjectForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }


                    #region temporary datasource value
                    try
                    {
                        // "3" is written only after LoadToForm has run, so it marks that the
                        // refresh after the update has finished. A failure is ignored.
                        userObjectForm.DataSources.UserDataSources.Item("Load").Value = "3";
                    }
                    catch { }
                    #endregion
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the calendar object whether the record may be deleted. A refusal shows its
        /// ErrorDescription and cancels the delete; otherwise the employee name fields are cleared
        /// before deletion goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form userObjectForm = businessObjectInfo.CurrentForm;
                try
                {
                    userObjectForm.Freeze(true);

                    var udoObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEC) as IEmployeeCalendar;

                    ((UIUDOBean)udoObject).LoadFromForm(userObjectForm);

                    if (!udoObject.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoObject.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            userObjectForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                            userObjectForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                            userObjectForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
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
                    userObjectForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before a record is loaded. When Item throws because the source is
        /// missing, the source is added with length 5 and then set. Errors from that Add propagate
        /// through the outer rethrow.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form userObjectForm = businessObjectInfo.CurrentForm;

                #region temporary datasource value
                try
                {
                    userObjectForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    userObjectForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    userObjectForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                #endregion
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the object copies the form and writes its values back with
        /// LoadToForm. The form is then put in OK mode so the loaded record shows as unchanged.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form userObjectForm = businessObjectInfo.CurrentForm;
                try
                {
                    userObjectForm.Freeze(true);

                    var udoObject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEC) as IEmployeeCalendar;

                    ((UIUDOBean)udoObject).LoadFromForm(userObjectForm);

                    ((UIUDOBean)udoObject).LoadToForm(userObjectForm);

                    userObjectForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only reported and registered; this handler does not call
                    // SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    userObjectForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Returns true only when the event's form type string equals "DORBEFEN_EmpCalendar"
        /// exactly, so events from every other form type are rejected.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }

        #endregion
    }
}
