/*
 * Handles data events of the employee calendar form. Before add, update and delete it builds an
 * employee calendar object from the form and lets it check the data; if the check fails or throws,
 * it shows a status-bar error and cancels the action. On load it rebuilds that object and refills
 * the form. Update is split across two events that share the class-level tempForm and tempUdo: the
 * before handler leaves the form frozen on success, and the after handler reuses the same object
 * to refill the form and unfreeze it. A "Load" user data source is set to "0" before a load and to
 * "3" after an update.
 */
using System;


using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.UserMenu;

using SAPbouiCOM;

using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Calendars;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()
            : base()
        { }

        /// <summary>
        /// Add runs only if LoadToFormBeforeAdd returns true; it may write values back to the form
        /// before the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IEmployeeCalendar tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // A new object is created on every call and filled from the form, so no state
                // carries over from an earlier event.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object)tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    // Passing false cancels the add, so the record is not saved.
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object)ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, including the early unfreeze above, so the form never stays
                // frozen after this handler.
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Blanks the three employee name user data sources once the add has gone through; a
        /// missing source is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                tempForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                tempForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch
            {
            }
        }
        /// <summary>
        /// Assigns the shared fields rather than locals so OnFormDataUpdateAfter can reuse them.
        /// There is no finally block, so on success the form stays frozen until the after handler
        /// unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeUpdate returning false cancels the update; the form is unfrozen
                // only on this path and in the catch.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Guards the case where the exception came before tempForm was assigned.
                if (tempForm != null)
                    tempForm.Freeze(false);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds "Load" in case it does not exist yet; if it already exists the error is
                // swallowed.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);

            }
            catch
            {
            }
            // Refills the form from the object built before the update, then lifts the freeze left
            // by OnFormDataUpdateBefore.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);

            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            try
            {
                // Set after the refill; failures are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";

            }
            catch
            {
            }
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IEmployeeCalendar tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // CanDelete decides whether the delete may proceed; if it returns false, the
                // delete is cancelled with the object's error text.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (object)tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {

                    try
                    {
                        // Cleared only when the delete is allowed, before the delete itself runs.
                        tempForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        tempForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        tempForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (object)ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Resets "Load" to "0" before each load. Item throws when the source does not exist yet,
        /// so the catch creates it (size 5) and then sets the value.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        /// <summary>
        /// Refreshes the form from an object rebuilt from the loaded data, then puts the form in OK
        /// mode. Errors are reported but do not cancel anything, and the freeze is always lifted.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // Set last so that values written by LoadToForm do not leave the form in update
                // mode.
                tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", (object)ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Accepts only events from forms whose FormTypeEx exactly matches the type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
