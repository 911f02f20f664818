/*
 * Keeps an employee calendar in step with the employee master data form and rejects duplicate PDC
 * login, barcode and RFID values. Each "before" handler reads the form's empID into the shared
 * employeeId and isRetrieved fields, and the matching "after" handler uses them. After a
 * successful add it creates a calendar for that employee, and after a successful delete it removes
 * that employee's calendar. Both after-handlers reset the shared fields in a finally block. Add
 * and update also run the three uniqueness checks before the save.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    internal partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler()
        {
            // -1 means no employee has been read yet, and the after-handlers act only when
            // employeeId is greater than zero.
            employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The ID must be read before validation, because IsPdcIDUnique uses employeeId to
            // leave the employee's own row out of the duplicate search.
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // The ID comes from OnFormDataAddBefore; if it was never read or is not positive,
                // no calendar is created and an error message is shown.
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.Calendar_Document);
                        employeeCalendar.U_EmployeeId = employeeId;

                        // A non-zero return from Add is treated as failure, and only a status bar
                        // message is shown.
                        if (employeeCalendar.Add() != 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Clearing the state here stops a later event from reusing this employee's
                        // ID, whether the calendar step succeeded or threw.
                        employeeId = -1;
                        isRetrieved = false;
                    }
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                }
            }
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
            // Only the ID is needed before a delete; no uniqueness check runs.
            RetrieveEmployeeId(businessObjectInfo.FormUID);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.Calendar_Document);
                        // When no calendar is found for the employee, the same delete error is
                        // shown as when Delete fails.
                        if (employeeCalendar.GetByEmployeeId(employeeId))
                        {
                            if (employeeCalendar.Delete() != 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                            }
                        }
                        else
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        employeeId = -1;
                        isRetrieved = false;
                    }
                }
                else
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "60100" are handled, the same type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "60100";
        }

        private void RetrieveEmployeeId(string formUid)
        {
            // The form is looked up from the event's FormUID, and any other form type clears the
            // state.
            var form = ConnectionHolder.Application.Forms.Item(formUid);

            if (form.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }

            try
            {
                // empID is read from the first row of the OHEM data source, and a value that fails
                // to convert leaves the state cleared by the catch block.
                employeeId = Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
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
            var form = ConnectionHolder.Application.Forms.Item(formUid);

            string employeePDCValue = string.Empty;

            // Other form types give an empty string, which IsPdcIDUnique treats as unique.
            if (form.TypeEx != "60100")
            {
                return employeePDCValue;
            }

            employeePDCValue = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return employeePDCValue;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // An empty field is allowed, so any number of employees may leave these IDs blank.
            if(string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }

            QueryManager queryManager = new QueryManager();

            // Single quotes are doubled so the value stays inside the SQL literal; for example,
            // O'Neil becomes O''Neil.
            string escapedValue = fieldValue.Replace("'", "''");
            string query = string.Empty;
            if (employeeId > 0)
            {
                // The comparison ignores case through UPPER, and the current employee is excluded.
                // For example, with employeeId 42 and the value "ab1", another row holding "AB1"
                // counts as a duplicate, while row 42 does not.
                query = $"SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{ohemField}\") = UPPER('{escapedValue}') AND \"empID\" <> {employeeId.ToString()}";
            }
            else {
                // Without a positive ID, every row in OHEM is searched, including any row that
                // belongs to the current employee.
                query = $"SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{ohemField}\") = UPPER('{escapedValue}')";
            }
            queryManager.CommandText = query;

            using (CTRecordset recordSet = queryManager.Execute())
            {
                // Any matching row makes the value a duplicate, whatever the number of matches.
                if (recordSet.RecordCount > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        private void ValidateUniqueIDs(string formUID)
        {
            // All three checks run even after one fails, so the user sees a message for each
            // duplicate, and SetBubbleEvent(false) may be called up to three times.
            bool PDCLoginFlag = IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN"));
            if (!PDCLoginFlag)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }

            bool PDCBarcodeFlag = IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE"));
            if (!PDCBarcodeFlag)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }

            bool PDCRFIDFlag = IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID"));
            if (!PDCRFIDFlag)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }
        }
    }
}
