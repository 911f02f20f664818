/*
 * Handles SAP Business One data events for the employee calendar form. Before an add, update or
 * delete, each handler freezes the form, builds an employee calendar object from the factory,
 * fills it from the form and asks it to validate. A failed check shows a status bar error and
 * cancels the event with SetBubbleEvent(false). The update pair shares state:
 * OnFormDataUpdateBefore keeps the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so it must follow a before-update for the same form. A "Load"
 * user data source works as a flag: loading sets it to "0" and a finished update sets it to "3".
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// A fresh object is built for each add, so nothing carries over from earlier events. The
        /// finally block unfreezes the form whether validation passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // oForm is read outside the inner try so the finally block can reach it. If
                // CurrentForm itself throws, the outer catch rethrows.
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty,
                        ProcessForce.API.Core.ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    // A false result means the object rejected the form contents, and its
                    // ErrorDescription holds the message shown to the user.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        oForm.Freeze(false);
                        // Cancelling the event stops the add, so the record is not written.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // Both a thrown error and failed validation end by cancelling the add.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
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
        /// Clears the three employee name user data sources after a successful add so the next
        /// entry starts blank. The empty catch swallows any failure: if the first Item call throws,
        /// the other two sources are not cleared.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = businessObjectInfo.CurrentForm;
                // nie dzia?a ustawienie danych w UDS na null.
                try
                {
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
        /// Unlike add and delete, this handler has no finally block. On success the form stays
        /// frozen until OnFormDataUpdateAfter unfreezes it and writes tempUdo back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool frozen = false;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                // frozen is set only after Freeze succeeds, so the catch unfreezes only a form
                // that was actually frozen.
                frozen = true;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    // The update is cancelled here. If validation fails, OnFormDataUpdateAfter
                    // should not run and reuse this tempUdo.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (frozen)
                {
                    tempForm.Freeze(false);
                }
                SetBubbleEvent(false);
            }

        }

        /// <summary>
        /// Depends on tempForm and tempUdo still holding the values set by the preceding
        /// OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Add throws if "Load" already exists, so the empty catch turns this into
                    // "create if missing". The length is 1 here, while OnFormDataLoadBefore uses
                    // 5.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Ends the freeze that began in OnFormDataUpdateBefore.
                    tempForm.Freeze(false);

                }
                catch (Exception ex)
                {
                    // The form is unfrozen on this path too, and the error is reported without
                    // stopping the flag update below.
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Marks the form as just updated. A later load resets the flag to "0".
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Deletion is allowed only when CanDelete returns true. In that case the name fields are
        /// cleared before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty,
                        ProcessForce.API.Core.ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    if (!udo.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        // Cancels the delete so the record stays.
                        SetBubbleEvent(false);
                    }
                    else
                    {// nie dzia?a ustawienie danych w UDS na null.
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
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on every path, including a refused delete.
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Resets the "Load" flag to "0" before the record loads. When Item throws because the
        /// source does not exist yet, the source is created and then set. An error from that second
        /// attempt goes to the outer catch and is rethrown.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch{
                    oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    // The object is filled from the newly loaded form and written back to it, so
                    // the form shows whatever the object derives from the stored record.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    (udo as UIUDOBean).LoadToForm(oForm);
                    // OK mode marks the form as showing a saved record, so the changes written by
                    // LoadToForm do not leave it in update mode.
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are only reported and logged; the load itself is not cancelled.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// Filters events to this form type only, the same ID named in the EnableEvent attribute.
        /// Any other form returns false.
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
