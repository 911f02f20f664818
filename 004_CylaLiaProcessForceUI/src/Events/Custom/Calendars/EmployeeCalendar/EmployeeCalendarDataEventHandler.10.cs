/*
 * Handles the add, update, delete and load data events of the employee calendar form. Each handler
 * builds an employee calendar document through UdoFactoryClass, fills it from the form with
 * LoadFromForm, and then either validates it or writes it back to the form. A failed check cancels
 * the event with SetBubbleEvent(false) and shows the document's ErrorDescription on the status
 * bar. The update pair shares the tempForm and tempUdo members: OnFormDataUpdateBefore sets them
 * and leaves the form frozen on success, and OnFormDataUpdateAfter reuses them and unfreezes the
 * form, so it relies on the before handler having run for the same form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public EmployeeCalendarDataEventHandler()
        {
        }

        #endregion

        #region — Methods

        #region — On Data Add

        /// <summary>
        /// Validates a new record before it is saved: a fresh document is filled from the form and
        /// LoadToFormBeforeAdd decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tmpForm = businessObjectInfo.CurrentForm;
                try
                {
                    tmpForm.Freeze(true);

                    var tmpUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                    ((object)tmpUDO as API.Core.UIUDOBean).LoadFromForm(tmpForm);
                    // A false result cancels the add, and the status bar shows the document's own
                    // error description. An exception also cancels the add.
                    if (!((object)tmpUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(tmpForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((API.Core.IUDOBean) tmpUDO).ErrorDescription);
                        tmpForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on every path, including a cancelled add, so the form is never left
                    // frozen.
                    tmpForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                // The outer handler only rethrows, so the caller sees the original exception
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// Once the add has succeeded, the three employee name user data sources are cleared so the
        /// form starts the next entry blank. Any failure here, such as a missing source, is
        /// swallowed and the add still stands.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tmpForm = businessObjectInfo.CurrentForm;
                try
                {
                    
                    tmpForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    tmpForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    tmpForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    
                }
                catch
                {
                    
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #endregion

        #region — On Data Update

        /// <summary>
        /// Keeps the form and document in the tempForm and tempUdo members for
        /// OnFormDataUpdateAfter. On success there is no finally, so the form stays frozen until
        /// the after handler unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);

                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                    ((object)tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                    // A false result from LoadToFormBeforeUpdate unfreezes the form at once and
                    // cancels the update. The after handler does not run for a cancelled update.
                    if (!((object)tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean) tempUdo).ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception Ex)
                {
                    // Guards the unfreeze in case tempForm was never assigned when the exception
                    // occurred.
                    if (tempForm != null)
                    {
                        tempForm.Freeze(false);
                    }
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document prepared before the update back into the same form and unfreezes it,
        /// then marks the "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Makes sure "Load" exists before it is set below. If Add fails, for example
                    // because the source is already there, the error is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                    
                }

                // Errors here are reported and logged but not rethrown. The update has already
                // happened, so nothing is cancelled.
                try
                {
                    ((object)tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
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
                    // Sets "Load" to "3" after an update, while OnFormDataLoadBefore sets it to
                    // "0". Failures are ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch
                {

                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #endregion

        #region — On Data Delete

        /// <summary>
        /// Checks CanDelete on a document built from the current form. A refusal cancels the delete
        /// and shows the document's error description.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tmpForm = businessObjectInfo.CurrentForm;
                try
                {
                    tmpForm.Freeze(true);

                    var tmpUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                    ((object)tmpUDO as API.Core.UIUDOBean).LoadFromForm(tmpForm);
                    if (!((API.Core.IUDOBean) tmpUDO).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((API.Core.IUDOBean) tmpUDO).ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        // Clears the employee name user data sources only when the delete is
                        // allowed, and ignores failures just as OnFormDataAddAfter does.
                        try
                        {
                            tmpForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                            tmpForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                            tmpForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";

                        }
                        catch
                        {

                        }
                    }
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The form is unfrozen whether the delete was allowed, refused or failed.
                    tmpForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #endregion

        #region — On Data Load

        /// <summary>
        /// Resets "Load" to "0" before a record loads. If Item throws because the source does not
        /// exist yet, the source is created with size 5 and then set. An error inside that catch
        /// reaches the caller through the rethrow.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tmpForm = businessObjectInfo.CurrentForm;

                try
                {
                    tmpForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    tmpForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    tmpForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document is rebuilt from the form and written back through
        /// LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tmpForm = businessObjectInfo.CurrentForm;
                try
                {
                    tmpForm.Freeze(true);

                    var tmpUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;

                    ((object)tmpUDO as API.Core.UIUDOBean).LoadFromForm(tmpForm);
                    ((object)tmpUDO as API.Core.UIUDOBean).LoadToForm(tmpForm);
                    // Puts the form in OK mode after the values are written back, so the loaded
                    // record shows as unchanged.
                    tmpForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are shown and logged but do not cancel the event, and the
                    // finally still unfreezes the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tmpForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #endregion

        #region — Event Identification

        /// <summary>
        /// Claims only events whose form type is "DORBEFEN_EmpCalendar", the same value given to
        /// EnableEvent on the class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #endregion

        #endregion
    }
}
