/*
 * Handles SAP Business One form data events for the employee calendar form by checking and syncing
 * a ProcessForce document around add, update, delete and load. Each before-event builds a new
 * document from the factory and fills it from the form. It cancels the action with
 * SetBubbleEvent(false) when a check fails or an exception occurs. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo and leaves the form
 * frozen on success, and OnFormDataUpdateAfter reuses both to refill and unfreeze the form.
 * HandleEvent limits handling to forms of type DORBEFEN_EmpCalendar.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataTransfers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    [Log]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before an add, fills a new employee calendar document from the form and lets
        /// LoadToFormBeforeAdd decide whether the add goes ahead; a false result shows its
        /// ErrorDescription and cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // fields; the finally block unfreezes it on every path.
                form.Freeze(true);
                IEmployeeCalendar processForceDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendarObjectType) as IEmployeeCalendar;
                ((UIUDOBean)processForceDocument).LoadFromForm(form);
                if (!((UIUDOBean)processForceDocument).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)processForceDocument).ErrorDescription);
                    form.Freeze(false);
                    // Setting the bubble event to false cancels the platform's add, so the record
                    // is not written.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                // An exception is both shown on the status bar and registered, and the add is
                // cancelled as with a failed check.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// After an add, clears the three employee name user data sources so the next new record
        /// starts blank; any error, such as a missing data source, is ignored.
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
            catch (Exception)
            {
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo carry state across the update pair: OnFormDataUpdateAfter
                // reads both, so it depends on this method having run first for the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendarObjectType) as IEmployeeCalendar;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // On success the form is not unfrozen here; it stays frozen until
                // OnFormDataUpdateAfter has written the document back.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                // tempForm is null if the exception came before it was first assigned.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" fails if the data source already exists; that failure is ignored,
                // so the later Value assignment finds it either way.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            // Writes the document prepared before the update back into the form, then unfreezes
            // the form left frozen by OnFormDataUpdateBefore; the catch unfreezes it as well.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Marks "Load" with "3" after an update; OnFormDataLoadBefore resets it to "0"
                // before the next load.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Before a delete, CanDelete on a document filled from the form decides whether the delete
        /// goes ahead; a refusal shows its ErrorDescription and cancels it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IEmployeeCalendar processForceDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendarObjectType) as IEmployeeCalendar;
                ((UIUDOBean)processForceDocument).LoadFromForm(form);
                if (!((IUDOBean)processForceDocument).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)processForceDocument).ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                    try
                    {
                        // The employee name fields are cleared only when the delete is allowed, so
                        // a refused delete leaves them showing.
                        form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch (Exception)
                    {
                    }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" does not exist yet; the catch then creates it with size
                // 5 and sets it, so it holds "0" unless that add fails.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        /// <summary>
        /// After a load, a new document reads the loaded record from the form and writes its fields
        /// back into it, and the form is then put in OK mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IEmployeeCalendar processForceDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendarObjectType) as IEmployeeCalendar;
                ((UIUDOBean)processForceDocument).LoadFromForm(form);
                ((UIUDOBean)processForceDocument).LoadToForm(form);
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                // Load errors are shown and registered but cancel nothing, since the load has
                // already happened.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for form type DORBEFEN_EmpCalendar, the same type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }

    }
}
