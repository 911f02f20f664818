/*
 * Checks and refreshes the employee calendar form in SAP Business One around add, update, delete
 * and load, using an IEmployeeCalendar object built by UdoFactoryClass and filled from the form.
 * Each "before" handler runs a check on that object and cancels the action with
 * SetBubbleEvent(false) when the check fails or throws. Update is split across two handlers that
 * share the tempForm and tempUdo fields: the before handler freezes the form and stores both, and
 * the after handler writes the stored object back into that same form and unfreezes it. The "Load"
 * user data source is set to "0" before each load and to "3" after each update. Errors are shown
 * on the status bar and passed to ExceptionHandler.RegisterError.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// The same form type string is tested in HandleEvent, so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Builds a fresh calendar object from the form and lets the add continue only if
        /// LoadToFormBeforeAdd returns true; otherwise the object's ErrorDescription is shown and
        /// the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops redraws while the object reads and writes the form; the
                    // finally block unfreezes it on every path, including an exception.
                    form.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    ((UIUDOBean)udo).LoadFromForm(form);

                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                        form.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // An exception here also cancels the add, so a failing check never lets the
                    // record through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }


            }
            catch (Exception)
            {
                // The outer catch only rethrows, so exceptions from reading CurrentForm or from
                // the finally block reach the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, clears the OECL_EmpFN, OECL_EmpSN and OECL_EmpLN user data
        /// sources so the next entry starts blank.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // The empty catch below ignores any failure here, for example a missing data
                    // source; if the first assignment throws, the other two are skipped.
                    form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                }
                catch
                {

                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Starts an update that ends in OnFormDataUpdateAfter. If LoadToFormBeforeUpdate returns
        /// false or an exception is thrown, the form is unfrozen and the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                IEmployeeCalendar udo;

                try
                {
                    // The form and object are kept in fields so OnFormDataUpdateAfter can reload
                    // the same object into the same form; the freeze set here is released only in
                    // that handler or on a failed check or exception, as there is no finally block.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempForm.Freeze(true);

                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    // The object is stored before it is filled from the form, so tempUdo is set
                    // even if LoadFromForm throws.
                    tempUdo = udo;
                    ((UIUDOBean)udo).LoadFromForm(tempForm);

                    if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { udo.ErrorDescription });
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception exc)
                {
                    // The null check covers an exception thrown before tempForm was first
                    // assigned; after that, tempForm can still hold the form from an earlier
                    // update.
                    if (tempForm != null)
                        tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo set by OnFormDataUpdateBefore, and releases the freeze
        /// that handler left in place, whether the reload succeeds or fails.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding fails when "Load" already exists, for example after
                    // OnFormDataLoadBefore; the empty catch ignores that, so either way the source
                    // exists afterwards.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    tempForm.Freeze(false);


                }
                catch (Exception exc)
                {
                    tempForm.Freeze(false);

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }

                try
                {
                    // Marks the completed update with "3", even when the reload above failed.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch { }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lets the delete continue only if CanDelete returns true on an object filled from the
        /// form; otherwise the ErrorDescription is shown and the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    ((UIUDOBean)udo).LoadFromForm(form);

                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // When the delete is allowed, the three employee data sources are
                            // cleared before the delete runs, and a failure here is ignored.
                            form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                            form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                            form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                        }
                        catch
                        {
                            
                        }
                    }

                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before each load. The first time, Item throws because the source
        /// does not exist, so the catch adds it (dt_SHORT_NUMBER, length 5) and sets the value; on
        /// later loads only the first assignment runs.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load",BoDataType.dt_SHORT_NUMBER,5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, reads it into a calendar object and writes it back to the
        /// form, so any values the object derives appear on screen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    ((UIUDOBean)udo).LoadFromForm(form);

                    ((UIUDOBean)udo).LoadToForm(form);

                    // Sets OK mode after the writes, whatever mode those writes left the form in.
                    form.Mode = BoFormMode.fm_OK_MODE;

                }
                catch (Exception exc)
                {
                    // A load error is only reported; the record stays loaded, because an after
                    // event cannot be cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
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
        /// Limits this handler to forms whose FormTypeEx is exactly "DORBEFEN_EmpCalendar"; the
        /// comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var retVal = businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
            return retVal;
        }
    }
}
