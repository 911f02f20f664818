/*
 * Keeps an employee calendar document in step with the employee master data form of type "60100".
 * Before an add, update or delete, the handlers read the form's empID into the fields employeeId
 * and isRetrieved, and the add and delete After handlers use them to create or delete the matching
 * calendar document. Before add and update, three PDC identifier fields are also checked against
 * the OHEM table, and the save is blocked with a status-bar message if another employee already
 * uses the same value. The fields carry state from each Before call to its After call, and are
 * reset after each calendar action.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    internal partial class EmployeeMasterDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler()
        {
            // -1 means no employee ID has been read yet; the After handlers only act on values
            // above zero.
            employeeId = -1;
        }
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The ID is read first because IsPdcIDUnique uses employeeId to leave the current
            // employee out of the duplicate search.
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // If the Before step could not read a positive ID, no calendar is created and the
                // user sees the creation-error message.
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar employeeCalendarObj = UdoFactoryClass.CreateDocument<IEmployeeCalendar>();
                        employeeCalendarObj.U_EmployeeId = employeeId;
                        // A non-zero result from Add is treated as failure.
                        if (employeeCalendarObj.Add() != 0)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                        }
                    }
                    catch (Exception er)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(er.Message, log: true, exception: er);
                    }
                    finally
                    {
                        // The reset runs after success, failure or exception, so a later event
                        // cannot reuse this ID.
                        employeeId = -1;
                        isRetrieved = false;
                    }

                }
                else
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                }
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        /// <summary>
        /// Updates leave the calendar untouched; the stored ID stays set until the next Before call
        /// overwrites it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only the ID is captured here; the PDC uniqueness check runs only for add and update.
            RetrieveEmployeeId(businessObjectInfo.FormUID);
        }

        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            if (businessObjectInfo.ActionSuccess)
            {
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar employeeCalendarObj = UdoFactoryClass.CreateDocument<IEmployeeCalendar>();
                        // If no calendar exists for this employee, the delete-error message is
                        // shown instead.
                        if (employeeCalendarObj.GetByEmployeeId(employeeId))
                        {
                            if (employeeCalendarObj.Delete() != 0)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                            }
                        }
                        else
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                        }
                    }
                    catch (Exception er)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(er.Message, log: true, exception: er);
                    }
                    finally
                    {
                        employeeId = -1;
                        isRetrieved = false;
                    }

                }
                else
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only business-object events from forms of type "60100" reach this handler, matching
            // the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "60100";
        }

        private void RetrieveEmployeeId(string formUid)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);

            // For other form types the fields are cleared, so the After handlers skip the calendar
            // step.
            if (form.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }
            try
            {
                // Reads empID from row 0 of the OHEM data source; text that is not a number makes
                // Convert.ToInt32 throw, and the catch then clears the fields.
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
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            // Returns an empty string for other form types, which IsPdcIDUnique treats as unique.
            string resultValue = string.Empty;

            if (form.TypeEx != "60100")
            {
                return resultValue;
            }
            else
            {
                resultValue = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
                return resultValue;
            }
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // An empty value is never a duplicate, so any number of employees may leave these
            // fields blank.
            if (String.IsNullOrEmpty(fieldValue)) { return true; }

            QueryManager queryManager = new QueryManager();
            string sql = string.Empty;
            // Doubling single quotes keeps the value inside the SQL literal; for example O'Neil
            // becomes O''Neil.
            string escapedValue = fieldValue.Replace("'", "''");

            // When the ID is known, the employee's own row is excluded, so saving an unchanged
            // employee does not clash with itself. Both sides go through UPPER, so "abc" and "ABC"
            // count as the same value.
            if (employeeId > 0)
            {
                sql = string.Format(@"SELECT ""empID"" FROM ""OHEM"" WHERE UPPER(""{0}"") = UPPER('{1}') AND ""empID"" <> {2}", ohemField, escapedValue, employeeId.ToString());
            }
            else
            {
                sql = string.Format(@"SELECT ""empID"" FROM ""OHEM"" WHERE UPPER(""{0}"") = UPPER('{1}')", ohemField, escapedValue);
            }

            queryManager.CommandText = sql;
            using (CTRecordset rw = queryManager.Execute(string.Empty))
            {
                // Any matching row from another employee means the value is already taken.
                if (rw.RecordCount > 0) { return false; }
                return true;
            }

        }

        private void ValidateUniqueIDs(string formUID)
        {
            // All three checks run even after one fails, so the user may see several messages.
            // Each failure calls SetBubbleEvent(false), which cancels the add or update.
            if (!IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }

            if (!IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }

            if (!IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }

        }
    }
}
