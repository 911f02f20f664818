/*
 * Keeps an employee calendar in step with the employee record on form type "60100", and blocks
 * saving when a PDC login, barcode or RFID value is already used by another employee. Each
 * before-add, before-update and before-delete handler reads empID from the form's OHEM data source
 * into the shared employeeId and isRetrieved fields. The after-add and after-delete handlers use
 * that state to create or delete the calendar, then reset it. The after handlers therefore depend
 * on the matching before handler having run first on the same instance. Uniqueness checks run
 * before add and update, and cancel the action through SetBubbleEvent(false).
 */
#region

using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler()
        {
            // A value of -1 means no employee was read. The after handlers act only when
            // employeeId is greater than 0.
            employeeId = -1; 
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The id must be read before validation, because IsPdcIDUnique uses employeeId to
                // leave the employee's own row out of the duplicate search.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
                ValidateUniqueIDs(businessObjectInfo.FormUID); 
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    if (isRetrieved && employeeId > 0)
                    {
                        try
                        {
                            // A new calendar document is linked to the employee through
                            // U_EmployeeId. A nonzero result from Add is treated as failure.
                            var calendar = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty,
                                ObjectTypes.EmployeeCalendar);
                            calendar.U_EmployeeId = employeeId;
                            if (calendar.Add() != 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                            }
                        }
                        catch (Exception e)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                            // Calendar errors are shown and logged but not rethrown, so the
                            // employee add that already succeeded is left as it is.
                            ExceptionHandler.RegisterError(e.Message, true, e);
                        }
                        finally
                        {
                            // The state is reset in finally, so an id from this event cannot carry
                            // over to a later add or delete on the same handler instance.
                            employeeId = -1;
                            isRetrieved = false;
                        }
                    }
                    else
                    {
                        // This branch runs when no positive id was read. The id state is not reset
                        // here.
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The id is read here only so that validation can exclude the employee's own row.
                // Nothing after the update uses it, and the next before call overwrites it.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The id is captured before the delete because OnFormDataDeleteAfter needs it to
                // find the employee's calendar.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    if (isRetrieved && employeeId > 0)
                    {
                        try
                        {
                            var calendar = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty,
                                ObjectTypes.EmployeeCalendar);
                            // If no calendar is found for the employee, the same delete error is
                            // shown as when Delete returns nonzero.
                            if (calendar.GetByEmployeeId(employeeId))
                            {
                                if (calendar.Delete() != 0)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                                }
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                            }
                        }
                        catch (Exception e)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
                            ExceptionHandler.RegisterError(e.Message, true, e);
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from form type "60100" are routed to this handler's overrides.
            return businessObjectInfo.FormTypeEx == "60100";
        }
        
        private void RetrieveEmployeeId(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            // For any other form type the state is cleared, so the after handlers take their
            // error-message branch.
            if (form.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }

            try
            {
                // GetValue returns text from row 0. Convert.ToInt32 throws on empty or non-numeric
                // text, such as "" or "abc", and the catch then sets the state to -1 and not
                // retrieved.
                employeeId = Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM")
                    .GetValue("empID", 0));
                isRetrieved = true;
            }
            catch
            {
                employeeId = -1;
                isRetrieved = false;
            }
        }

        /// <summary>
        /// Returns the raw value of the given OHEM column at row 0. For other form types it returns
        /// an empty string, which IsPdcIDUnique treats as unique.
        /// </summary>
        private string GetPDCFieldValue(string formUid, string ohemField)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            string res = string.Empty;
            if (form.TypeEx != "60100")
            {
                return res;
            }
            res = form.DataSources.DBDataSources.Item("OHEM")
                .GetValue(ohemField, 0);

            return res;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // Empty values skip the query, so any number of employees can leave these fields
            // blank.
            if (string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }
            
            QueryManager queryManager = new QueryManager();
            string qry = string.Empty;
            // Doubling single quotes keeps a value such as O'Neil inside the SQL literal as
            // 'O''Neil'. The column name is inserted as given, and the callers pass fixed names.
            string escapedValue = fieldValue.Replace("'", "''");
            // With a positive id, the employee's own row is excluded, so saving unchanged values
            // again does not count as a conflict. For example, if employee 7 saves login "ab" and
            // employee 9 has "AB", UPPER makes them match, RecordCount is 1, and false is
            // returned.
            if (employeeId > 0)
            {
                qry =
                    $@"SELECT ""empID"" FROM ""OHEM"" WHERE UPPER(""{ohemField}"") = UPPER('{escapedValue}') AND ""empID"" <> {employeeId.ToString()}";
            }
            else
            {
                qry =
                    $@"SELECT ""empID"" FROM ""OHEM"" WHERE UPPER(""{ohemField}"") = UPPER('{escapedValue}')";
            }
            queryManager.CommandText = qry;
            using (CTRecordset rs = queryManager.Execute(string.Empty))
            {
                // Any matching row at all makes the value not unique. The result does not depend
                // on which employee holds it.
                if (rs.RecordCount > 0)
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
            // The three checks run independently. A save with several duplicates shows one message
            // for each, and calls SetBubbleEvent(false) each time. Nothing here sets it back to
            // true.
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
