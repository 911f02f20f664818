/*
 * Keeps an employee calendar document in step with employee master data on form type "60100", and
 * stops an add or update whose PDC login, barcode or RFID value is already used by another
 * employee. Each before-event reads the employee ID from the form's OHEM data source into the
 * instance fields employeeId and isRetrieved. The matching after-event uses those fields to create
 * or delete the calendar, then resets them. Before an add or update, each of the three identifier
 * values is checked with a case-insensitive query against other OHEM rows, and any duplicate
 * cancels the event.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    internal partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler()
        {
            // -1 means no employee ID has been read; the after-handlers only act on a value above
            // zero.
            employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The ID is read first because IsPdcIDUnique leaves out the employee's own row only
            // when employeeId is above zero.
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        /// <summary>
        /// Called after the New Employee Master Data is added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // Both the flag and a positive ID are needed. If the before-event could not read
                // the ID, or read zero, no calendar is made and only the error message is shown.
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar cEmployeeCalendar =
                            UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pf_mdEmployeeCalendar);
                        cEmployeeCalendar.U_EmployeeId = employeeId;

                        // A nonzero return from Add is a failure that did not throw; it shows a
                        // message but is not passed to ExceptionHandler.
                        if (cEmployeeCalendar.Add() != 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                        }
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        // The reset runs whether Add succeeded, failed or threw, so a later event
                        // cannot reuse this employee's ID.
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

        /// <summary>
        /// Workaround for FormDataDeleteBefore EventArg that does not contain the information about the Form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No uniqueness check is made on delete; the delete-after handler needs this cached ID
            // to find the calendar to remove.
            RetrieveEmployeeId(businessObjectInfo.FormUID);
        }

        /// <summary>
        /// Called after the New Employee Master Data is deleted.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar cEmployeeCalendar =
                            UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pf_mdEmployeeCalendar);

                        // If no calendar is linked to the employee, the same delete-error message
                        // appears as when Delete itself fails.
                        if (cEmployeeCalendar.GetByEmployeeId(employeeId))
                        {
                            if (cEmployeeCalendar.Delete() != 0)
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits handling to the form type also named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "60100";
        }

        /// <summary>
        /// Retrieves Employee ID from the OHEM table.
        /// </summary>
        private void RetrieveEmployeeId(string formUid)
        {
            Form pForm = ConnectionHolder.Application.Forms.Item(formUid);

            // For another form type the state is cleared, so the after-handlers skip calendar
            // work.
            if (pForm.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }

            try
            {
                // Reads empID from row 0. An empty or non-numeric value makes Convert.ToInt32
                // throw, and the catch marks the ID as not retrieved.
                employeeId = Convert.ToInt32(pForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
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
            Form pForm = ConnectionHolder.Application.Forms.Item(formUid);
            string fieldValue = String.Empty;
            // An empty string is returned for other form types, and IsPdcIDUnique treats that as
            // unique.
            if (pForm.TypeEx != "60100")
            {
                return fieldValue;
            }

            fieldValue = pForm.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return fieldValue;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // Blank values are never checked, so any number of employees may leave a field empty.
            if (string.IsNullOrEmpty(fieldValue))
                return true;
            QueryManager qm = new QueryManager();
            string query = string.Empty;
            // Doubling single quotes keeps the value inside the SQL literal: O'Brien becomes
            // 'O''Brien'. The column name is inserted as given, and here it is always one of the
            // three names from ValidateUniqueIDs.
            string escapedValue = fieldValue.Replace("'", "''");
            // For an existing employee, such as employeeId 12, row 12 is left out so the record
            // does not clash with itself. For a new record, any match counts.
            if (employeeId > 0)
            {
                query = string.Format(
                    "SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField,
                    escapedValue, employeeId.ToString());
            }
            else
            {
                query = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField,
                    escapedValue);
            }

            qm.CommandText = query;
            using (CTRecordset ctrs = qm.Execute(string.Empty))
            {
                // A single matching row is enough to treat the value as a duplicate.
                if (ctrs.RecordCount > 0)
                {
                    return false;
                }

                return true;
            }
        }

        private void ValidateUniqueIDs(string formUID)
        {
            // All three checks run even after one fails, so the user sees every duplicate message.
            // Any failure sets bubbling to false, which cancels the add or update.
            if (!IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }

            if (!IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }

            if (!IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
        }
    }
}
