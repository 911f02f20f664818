/*
 * Handles data events for form type "60100" by reading the record's empID from the OHEM data
 * source and using it in two ways. Before an add or update, it checks that three PDC identifier
 * fields are not already used by another employee. After a successful add, it creates an employee
 * calendar for that empID, and after a successful delete, it finds that calendar by empID and
 * deletes it. The employeeId and isRetrieved fields carry state between events, so the
 * delete-after step relies on the id captured in the delete-before step.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    internal class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Holds -1 when no id is known. RetrieveEmployeeId sets it, IsPdcIDUnique reads it, and
        /// the After handlers reset it.
        /// </summary>
        private int employeeId;
        /// <summary>
        /// True only after empID was parsed successfully for a "60100" form.
        /// </summary>
        private bool isRetrieved;

        [Log(AttributeExclude = true)]
        public EmployeeMasterDataDataEventHandler()
        {
            // Starts with no known id; isRetrieved already defaults to false.
            employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The id must be read before validation, because IsPdcIDUnique uses it to leave
                // this record's own row out of the duplicate search.
                RetrieveEmployeeId(businessObjectInfo.FormUID);

                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (System.Exception)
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
                    // The id is read again at this point rather than reused from the Before step,
                    // so the calendar gets the empID the data source now holds.
                    RetrieveEmployeeId(businessObjectInfo.FormUID);
                    if (isRetrieved && employeeId > 0)
                    {
                        try
                        {
                            IEmployeeCalendar employeeCalendar =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                            employeeCalendar.U_EmployeeId = employeeId;
                            // A nonzero result from Add is treated as failure and only shown on
                            // the status bar; the employee record stays saved.
                            if (employeeCalendar.Add() != 0)
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                        }
                        catch (System.Exception ex)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            // Resetting here, whether the calendar step worked or not, keeps a
                            // later event from reusing a stale id.
                            employeeId = -1;
                            isRetrieved = false;
                        }
                    }
                    else
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                RetrieveEmployeeId(businessObjectInfo.FormUID);

                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The record still exists at this point, so its id is captured now for
                // OnFormDataDeleteAfter to use once the row is gone.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
            }
            catch (System.Exception)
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
                    // This depends only on the state left by the delete-before step. If that step
                    // found no id, the fields are -1/false and only the error message is shown.
                    if (isRetrieved && employeeId > 0)
                    {
                        try
                        {
                            IEmployeeCalendar employeeCalendar =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                            // A calendar that cannot be found by empID is reported with the same
                            // message as a failed delete.
                            if (employeeCalendar.GetByEmployeeId(employeeId))
                            {
                                if (employeeCalendar.Delete() != 0)
                                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                            }
                            else
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                        }
                        catch (System.Exception ex)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            employeeId = -1;
                            isRetrieved = false;
                        }
                    }
                    else
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits this handler to events from forms whose FormTypeEx is "60100".
                return businessObjectInfo.FormTypeEx == "60100";
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void RetrieveEmployeeId(string formUid)
        {
            SAPbouiCOM.Form employeesForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            // For any other form type, the state is cleared so later steps see no id.
            if (employeesForm.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }
            try
            {
                // Reads row 0 of OHEM. For example, "15" gives 15 and isRetrieved true. An empty
                // or non-numeric value makes Convert throw, and the catch sets -1/false.
                employeeId = Convert.ToInt32(employeesForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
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
            SAPbouiCOM.Form employeesForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            string res = String.Empty;
            if (employeesForm.TypeEx != "60100")
            {
                return res;
            }
            // Reads row 0 of the requested field. Other form types return an empty string, which
            // IsPdcIDUnique accepts as unique.
            res = employeesForm.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return res;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // An empty value means no identifier is set, so there is nothing to compare.
            if (String.IsNullOrEmpty(fieldValue))
                return true;

            // Doubles single quotes so the value fits inside the SQL literal, e.g. O'Neil becomes
            // O''Neil. The column name comes only from the fixed names in ValidateUniqueIDs.
            string escapedValue = fieldValue.Replace("'", "''");
            CylaLia.Core.DI.Database.QueryManager queryManager = new QueryManager();
            string query = String.Empty;
            // With a known id, that employee's own row is left out of the search. For example,
            // employee 15 whose login "abc" appears only on its own row gets no rows back and
            // counts as unique. UPPER on both sides makes the comparison ignore case.
            if (employeeId > 0)
                query = String.Format(@"SELECT ""empID"" FROM ""OHEM"" WHERE UPPER(""{0}"") = UPPER('{1}') AND ""empID"" <> {2}", ohemField, escapedValue, employeeId.ToString());
            else
                query = String.Format(@"SELECT ""empID"" FROM ""OHEM"" WHERE UPPER(""{0}"") = UPPER('{1}')", ohemField, escapedValue);
            queryManager.CommandText = query;
            using (CTRecordset recordset = queryManager.Execute(string.Empty))
            {
                // Any matching row from another employee counts as a duplicate.
                if (recordset.RecordCount > 0)
                    return false;
                return true;
            }
        }

        private void ValidateUniqueIDs(string formUID)
        {
            // The three checks run independently and do not stop at the first failure. Each
            // duplicate shows its own message and calls SetBubbleEvent(false), so several messages
            // can appear for one save.
            if (!IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
            if (!IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
            if (!IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
        }

    }
}
