/*
 * Handles data events of the employee calendar form by passing add, update, delete and load
 * through an employee calendar business object from the UDO factory. Each handler copies the form
 * into that object with LoadFromForm and asks it to validate or prepare. On failure it shows a
 * status bar error and cancels the event with SetBubbleEvent(false). Update is split across two
 * calls that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter. A "Load" user data source is set to 0 before each load and to 3 after an
 * update, and is created when it is missing.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public EmployeeCalendarDataEventHandler() : base()
        {

        }

        #endregion
        #region BusinessObjectEvent
        /// <summary>
        /// Runs before a record is added. A false result from LoadToFormBeforeAdd, or any
        /// exception, cancels the add, and the finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;

                try
                {
                    oForm.Freeze(true);

                    // The as cast gives null if the factory returns another type. The LoadFromForm
                    // call on the next line would then throw, and the catch block turns that into
                    // a cancelled add.
                    var businessManager = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.dorbefen_EmpCalendar) as IEmployeeCalendar;

                    ((API.Core.UIUDOBean)businessManager).LoadFromForm(oForm);

                    // A false result means the add must not go ahead. The object's
                    // ErrorDescription is the text the status bar shows.
                    if (!((API.Core.UIUDOBean)businessManager).LoadToFormBeforeAdd(oForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", businessManager.ErrorDescription);
                        oForm.Freeze(false);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    oForm.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Runs after an add and blanks the three employee name user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;
                try

                {
                    // The empty catch below swallows any failure here, such as a missing data
                    // source, so an add that has already happened is never reported as an error.
                    oForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    oForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    oForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                }
                catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this method keeps the form and business object in fields rather
        /// than locals, because OnFormDataUpdateAfter reuses both to refresh the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form stays frozen until OnFormDataUpdateAfter unfreezes it after
                // refreshing. It is unfrozen here only on a failed validation or an exception.
                tempForm.Freeze(true);

                tempUdo = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.dorbefen_EmpCalendar);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);

                // A false result cancels the update, shows the object's ErrorDescription and
                // unfreezes the form. On success the form stays frozen for the after-update step.
                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
                // The ?. operator covers the case where tempForm is null because the failure
                // happened before it was set.
                tempForm?.Freeze(false);
            }

        }
        /// <summary>
        /// Reloads the form from the business object stored by OnFormDataUpdateBefore. A load error
        /// is reported, but the update is not undone, and the form is unfrozen on both paths.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // If Add fails, for example because OnFormDataLoadBefore already created
                    // "Load", the empty catch lets the method go on. Either way, the source should
                    // exist for the write below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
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
                    // Marks "Load" with 3 after the reload. A failed write is ignored.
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
        /// Runs before a delete. CanDelete decides whether the record may go. A refusal or an
        /// exception cancels the delete, and the form is unfrozen in the finally block either way.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;

                try
                {
                    oForm.Freeze(true);

                    var businessManager = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.dorbefen_EmpCalendar) as IEmployeeCalendar;

                    ((API.Core.UIUDOBean)businessManager).LoadFromForm(oForm);

                    // On refusal, the object's ErrorDescription explains why. When the delete is
                    // allowed, the three employee name fields are blanked before the deletion
                    // proceeds.
                    if (!businessManager.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                            businessManager.ErrorDescription);

                        this.SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            oForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                            oForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                            oForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Resets "Load" to 0 before each record load. If Item fails because the source does not
        /// exist, the catch creates it with length 5 and then sets it. OnFormDataUpdateAfter
        /// creates it with length 1, so whichever runs first decides the length.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded. The business object reads the form and writes its own
        /// view back, which fills any fields it derives.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);

                    IEmployeeCalendar businessManager = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.dorbefen_EmpCalendar) as IEmployeeCalendar;
                    ((API.Core.UIUDOBean)businessManager).LoadFromForm(oForm);
                    ((API.Core.UIUDOBean)businessManager).LoadToForm(oForm);
                    // Forcing OK mode after LoadToForm keeps the values just written from leaving
                    // the loaded record in an edited state.
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // A load error is reported and logged but not rethrown, and the record stays
                    // loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        /// <summary>
        /// Returns true only when the form type is "DORBEFEN_EmpCalendar", so data events from
        /// other forms skip every handler above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
