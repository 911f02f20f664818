/*
 * Keeps an employee calendar record in step with employee master data on forms of type 60100.
 * Before an add or update, it reads the employee ID from the OHEM data source and checks that the
 * PDC login, barcode and RFID values are not used by another employee, setting the bubble-event
 * flag to false for each value already taken. After a successful add, it creates a calendar for
 * that employee. After a successful delete, it looks up that employee's calendar and removes it.
 * The employeeId and isRetrieved fields carry the ID from each Before handler to the matching
 * After handler, so the Before step must run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [CylaLia.Core.UI.Attributes.EnableEvent("60100")]
    partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler() : base()
        {
            // -1 marks that no employee ID has been read yet; the After handlers act only on IDs
            // greater than zero.
            employeeId = -1;
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The ID must be read before validation, because IsPdcIDUnique uses employeeId to
                // leave the current employee's own row out of the duplicate search.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
                // Each failed uniqueness check shows its own message and sets the bubble-event
                // flag to false; nothing here throws for a duplicate.
                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch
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
                    // Depends on the ID captured in OnFormDataAddBefore; if it was not read or is
                    // not positive, no calendar is created and the creation error message is shown
                    // instead.
                    if (isRetrieved == true && employeeId > 0)
                    {
                        try
                        {
                            // Builds a new calendar document linked to the employee; Add returning
                            // 0 means success, and any other value shows the creation error.
                            IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.EmployeeCalendar);
                            employeeCalendar.U_EmployeeId = employeeId;
                            if (0 != employeeCalendar.Add())
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                            }
                        }
                        catch (System.Exception exception)
                        {
                            // Exceptions from calendar creation are shown on the status bar and
                            // registered rather than passed out of this handler.
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                        }
                        finally
                        {
                            // Resetting in finally clears the captured ID whether the calendar was
                            // added, rejected or threw, so a later event does not reuse it.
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
            catch
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // On update, the ID is needed only so the uniqueness queries can exclude this
                // employee's own row.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Delete runs no validation; it only captures the ID while the record is still in
                // the form's data source, for use after the delete.
                RetrieveEmployeeId(businessObjectInfo.FormUID);

            }
            catch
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
                    if (isRetrieved == true && employeeId > 0)
                    {
                        try
                        {
                            IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.EmployeeCalendar);
                            // If no calendar is found for the ID, the same delete error is shown
                            // as when Delete returns a nonzero result.
                            if (employeeCalendar.GetByEmployeeId(employeeId))
                            {
                                if (0 != employeeCalendar.Delete())
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                                }
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                            }
                        }
                        catch (System.Exception exception)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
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
            catch
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits the handlers to events from forms of type 60100, matching the EnableEvent
                // attribute on the class.
                return businessObjectInfo.FormTypeEx == "60100";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Retrieves the Employee ID form the styem data source
        /// </summary>
        /// <param name="formUid"></param>
        private void RetrieveEmployeeId(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            // For any other form type, the fields are cleared so the After handlers skip calendar
            // work.
            if (form.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
            }
            else
            {
                try
                {
                    // Reads empID from row 0 of the OHEM source; empty or non-numeric text makes
                    // Convert.ToInt32 throw, which the catch turns into -1 and false.
                    employeeId = System.Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                    isRetrieved = true;
                }
                catch
                {
                    employeeId = -1;
                    isRetrieved = false;
                }
            }
        }

        /// <summary>
        /// Reads the PDC Field from the system of user data sources.
        /// </summary>
        /// <param name="formUid">Form UID</param>
        /// <param name="ohemField">Field in OHEM</param>
        /// <returns>String Value of the field.</returns>
        private string GetPDCFieldValue(string formUid, string ohemField)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            string fieldValue = string.Empty;
            if (form.TypeEx != "60100")
            {
                return fieldValue;
            }

            // Returns the raw text at row 0; for other form types the empty string is returned,
            // which IsPdcIDUnique treats as unique.
            fieldValue = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return fieldValue;
        }

        /// <summary>
        /// Validates that the entered PDC ID is not used by another employee.
        /// </summary>
        /// <param name="ohemField">Field in OHEM</param>
        /// <param name="fieldValue">Value that user intends to add</param>
        /// <returns></returns>
        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // Null or empty values skip the query and count as unique, so any number of employees
            // may leave these fields blank.
            if (string.IsNullOrEmpty(fieldValue))
                return true;

            // Doubling single quotes keeps the value inside the SQL literal, e.g. AB'C becomes
            // AB''C.
            fieldValue = fieldValue.Replace("'", "''");
            QueryManager queryManager = new CylaLia.Core.DI.Database.QueryManager();
            string query = string.Empty;
            // With a known ID, the employee's own row is excluded, e.g. employeeId 12 adds AND
            // "empID" <> 12, so saving unchanged values does not match itself; otherwise every
            // matching row counts.
            if (employeeId > 0)
            {
                // UPPER on both sides makes the comparison case-insensitive, so abc conflicts with
                // ABC.
                query = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField, fieldValue, employeeId.ToString());
            }
            else
            {
                query = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField, fieldValue);
            }
            queryManager.CommandText = query;
            // Any returned row means another employee already holds the value; the recordset is
            // disposed by the using block.
            using (CTRecordset rs = queryManager.Execute(string.Empty))
            {
                if (rs.RecordCount > 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Validates uniqeness of PDC Employee IDs.
        /// </summary>
        /// <param name="formUID">Form UID</param>
        private void ValidateUniqueIDs(string formUID)
        {
            // The three fields are checked independently, each reading the form and running its
            // own query, so several messages can appear for one save.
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
