/*
 * Keeps employee calendar records in step with employee master data on form type "60100". Before
 * an add or update, it reads the employee id from the form's OHEM data source and cancels the save
 * if the login, barcode or RFID value is already held by another employee. After a successful add,
 * it creates a calendar for the new id; after a successful delete, it removes the calendar found
 * for the id captured before deletion. The employeeId and isRetrieved fields carry that id from
 * each before-event to its after-event, so the before-handler must run first. Once a calendar
 * action is attempted, the fields are reset.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using EnableEvent = CylaLia.Core.UI.Attributes.EnableEvent;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    [Log]
    internal partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// -1 means no id has been captured; the after-handlers act only on positive ids.
        /// </summary>
        public EmployeeMasterDataDataEventHandler()
        {
            employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            // Runs after the id is read, so that a positive id can exclude the employee's own row
            // from the duplicate checks.
            ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (!businessObjectInfo.ActionSuccess)
                return;
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            // The id is read again here, once the add has assigned it; without a captured positive id no
            // calendar can be linked, so an error is shown instead.
            if (isRetrieved && employeeId > 0)
            {
                try
                {
                    IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AppEmployeeCalendar);
                    employeeCalendar.U_EmployeeId = employeeId;
                    // A non-zero result means the calendar was not added; the employee record
                    // itself is already saved, so only a message is shown.
                    if (employeeCalendar.Add() != 0)
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                finally
                {
                    // Reset in finally, even when Add throws, so a later event cannot reuse this
                    // id.
                    employeeId = -1;
                    isRetrieved = false;
                }
            }
            else StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The id is captured here because the after-delete handler uses it without reading the
            // form again.
            RetrieveEmployeeId(businessObjectInfo.FormUID);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (!businessObjectInfo.ActionSuccess)
                return;
            if (isRetrieved && employeeId > 0)
            {
                try
                {
                    IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AppEmployeeCalendar);
                    // False means no calendar was found for this employee, which is reported with
                    // the same message as a failed delete.
                    if (employeeCalendar.GetByEmployeeId(employeeId))
                    {
                        if (employeeCalendar.Delete() != 0)
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                    }
                    else StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                finally
                {
                    employeeId = -1;
                    isRetrieved = false;
                }
            }
            else StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts these handlers to business-object events from form type "60100".
            return businessObjectInfo.FormTypeEx == "60100";
        }

        private void RetrieveEmployeeId(string formUid)
        {
            var employeeMasterDataForm = ConnectionHolder.Application.Forms.Item(formUid);
            // A form of any other type clears the captured state.
            if (employeeMasterDataForm.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }
            try
            {
                // Reads row 0 of OHEM. An empty or non-numeric value makes Convert.ToInt32 throw,
                // and the catch leaves -1 and false.
                employeeId = Convert.ToInt32(employeeMasterDataForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                isRetrieved = true;
            }
            catch 
            {
                employeeId = -1;
                isRetrieved = false;
            }
        }

        private string GetPDCFieldValue(string formUid, string ohemField)
        {
            var employeeMasterDataForm = ConnectionHolder.Application.Forms.Item(formUid);
            string fieldValue = string.Empty;
            // Other form types yield an empty string, which IsPdcIDUnique treats as unique.
            if (employeeMasterDataForm.TypeEx != "60100")
            {
                return fieldValue;
            }
            
            fieldValue = employeeMasterDataForm.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return fieldValue;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
                return true; // empty value is not checked at all.
            QueryManager qm = new QueryManager();
            string query = string.Empty;
            // Doubling single quotes keeps the value inside the SQL literal; for example, O'Neil
            // becomes O''Neil.
            string escapedValue = fieldValue.Replace("'", "''");
            // The match ignores case through UPPER. With a positive id, the employee's own row is
            // excluded, so re-saving an employee whose value is "ABC" does not collide with
            // itself. With -1, any row holding the value counts.
            if (employeeId > 0)
            {
                query = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField, escapedValue, employeeId.ToString());
            }
            else
            {
                query = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField, escapedValue);
            }
            
            qm.CommandText = query;
            using (var recordset = qm.Execute(string.Empty))
            {
                // Any matching row means the value is already taken.
                if (recordset.RecordCount > 0)
                    return false;
                return true;
            }
        }

        private void ValidateUniqueIDs(string formUID)
        {
            // The three checks run independently, so several messages can appear; any failure sets
            // SetBubbleEvent(false) to cancel the add or update.
            if (!IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }

            if (!IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }

            if (!IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }
        }
    }
}
