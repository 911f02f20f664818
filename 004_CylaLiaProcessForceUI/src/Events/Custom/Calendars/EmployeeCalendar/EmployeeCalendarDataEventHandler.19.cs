/*
 * Handles SAP Business One data events for the employee calendar form. Before an add, update or
 * delete, it builds an employee calendar UDO from the form's contents and runs its checks. If a
 * check fails or anything throws, it shows a status-bar error and cancels the operation. After an
 * update or a load, it writes the UDO back onto the form, and after an add or an approved delete
 * it clears the three employee name user data sources. An update spans two calls that share the
 * class-level tempForm and tempUdo: OnFormDataUpdateBefore fills them and leaves the form frozen
 * on success, and OnFormDataUpdateAfter reuses them and unfreezes it.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Visitors;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Forms.Calendars.EmployeeCalendarForm;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.AddOn;
using CylaLia.Core.UI;
using BoFormMode = SAPbouiCOM.BoFormMode;
using CylaLia.Core.Exceptions;
using BoDataType = SAPbouiCOM.BoDataType;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the UDO reads and writes form fields; the finally
                // block unfreezes on every path, including cancellation.
                tempForm.Freeze(true);
                IEmployeeCalendar tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false to reject the add, and the UDO's
                // ErrorDescription then carries the reason shown to the user.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    // Setting BubbleEvent to false makes SAP abandon the add, so nothing is saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, after the message is shown and the error is
                // registered with the exception handler.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// The empty catch means a missing name data source is ignored rather than raising an error
        /// after the record is already added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                tempForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                tempForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";

            }
            catch { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigns the class-level fields rather than locals because OnFormDataUpdateAfter
                // reuses this same form and UDO to refill the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // On success this path leaves the form frozen; OnFormDataUpdateAfter unfreezes it
                // after reloading.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Unfreezes explicitly because, unlike add and delete, this method has no finally
                // block.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure a "Load" source exists before it is set below; if Add throws, the
                // empty catch lets the reload continue.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            // Writes the UDO prepared in OnFormDataUpdateBefore back onto the form; on an
            // exception the form is still unfrozen and the error is reported, but the update
            // itself is not cancelled.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Sets "Load" to 3 after an update, in contrast to the 0 written before every
                // load.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IEmployeeCalendar tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // CanDelete decides the outcome; the name fields are cleared only when deletion is
                // allowed.
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        tempForm.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        tempForm.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        tempForm.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";

                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Resets "Load" to 0 before each load; if the Item lookup throws, the source is added with
        /// size 5 and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Passes the loaded data through the UDO, from the form and back again, so the form shows
        /// the UDO's view of the record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IEmployeeCalendar tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Forced to OK mode after LoadToForm has written to the form's fields.
                tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Restricts every handler in this class to forms of type DORBEFEN_EmpCalendar; events from
        /// other forms are not processed.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
