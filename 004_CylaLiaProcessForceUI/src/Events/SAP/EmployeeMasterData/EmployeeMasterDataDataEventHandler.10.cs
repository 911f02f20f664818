/*
 * Keeps each employee's calendar record in step with the employee master data form (type 60100)
 * and checks the form's PDC identifier fields for duplicates. The before-add, before-update and
 * before-delete handlers read the employee's empID into the shared employeeId and isRetrieved
 * fields. Before add and update, the PDC fields are also checked against other OHEM rows. After a
 * successful add, an employee calendar is created for that ID; after a successful delete, the
 * matching calendar is found and deleted. Each after-handler that uses the ID clears the shared
 * state in its finally block.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.StandardWorkCalendars;
using CylaLia.ProcessForce.API.Documents.StandardWorkCalendarsLines;
using CylaLia.ProcessForce.UI.Forms.Resources;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Logging;
using CylaLia.ProcessForce.UI.Events.SAP.StandardWorkCalendar;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [CylaLia.Core.UI.Attributes.EnableEvent("60100")]
    partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// -1 marks that no employee ID has been read yet; the after-handlers act only when
        /// employeeId is above zero.
        /// </summary>
        public EmployeeMasterDataDataEventHandler()
        {
            this.employeeId = -1;
        }

        /// <summary>
        /// The ID is read first so that the uniqueness check can leave the employee's own row out
        /// of its duplicate search when the ID is positive.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.RetrieveEmployeeId(businessObjectInfo.FormUID);
            this.ValidateUniqueIDs(businessObjectInfo.FormUID);
        }


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {

                // A new record may get its ID only on save, so it is read again here when the
                // before-add handler found none; otherwise the calendar cannot be linked and an
                // error is shown instead.
                if (!(isRetrieved && employeeId > 0))
                {
                    this.RetrieveEmployeeId(businessObjectInfo.FormUID);
                }
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        // Each successful add gets a new calendar document keyed by the employee
                        // ID; a nonzero result from Add is reported on the status bar rather than
                        // thrown.
                        IEmployeeCalendar EmployeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Employee_Calendar);
                        EmployeeCalendar.U_EmployeeId = employeeId;
                        if (EmployeeCalendar.Add() != 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Resetting the ID here, even after an exception, keeps a later event from
                        // reusing this employee's ID.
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

        /// <summary>
        /// Because the stored record has a positive empID, its own row is excluded, so saving
        /// unchanged PDC values does not count as a duplicate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.RetrieveEmployeeId(businessObjectInfo.FormUID);
            this.ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The ID is captured before the delete so that the after-delete handler can look up
            // the calendar by it.
            this.RetrieveEmployeeId(businessObjectInfo.FormUID);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar EmployeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Employee_Calendar);
                        // A missing calendar is reported with the same message as a failed delete.
                        if (EmployeeCalendar.GetByEmployeeId(employeeId))
                        {
                            if (EmployeeCalendar.Delete() != 0)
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
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            // Only events from form type 60100 reach the handlers above.
            return businessObjectInfo.FormTypeEx == "60100";

        }

        /// <summary>
        /// Reads empID from row 0 of the OHEM data source. Any other form type, or text that
        /// Convert.ToInt32 cannot parse, gives -1 with isRetrieved false. For example, "15" gives
        /// 15, while an empty string throws and falls into the catch.
        /// </summary>
        private void RetrieveEmployeeId(string formUid)
        {
            SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.Item(formUid);
            if (oForm.TypeEx != "60100")
            {
                this.employeeId = -1;
                this.isRetrieved = false;
                return;
            }
            try
            {
                this.employeeId = Convert.ToInt32(oForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                this.isRetrieved = true;
            }
            catch
            {
                this.employeeId = -1;
                this.isRetrieved = false;
            }
        }

        /// <summary>
        /// Returns an empty string for any other form type, which IsPdcIDUnique then accepts as
        /// unique.
        /// </summary>
        private string GetPDCFieldValue(string formUid, string ohemField)
        {
            SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.Item(formUid);
            string fieldValue = string.Empty;
            if (oForm.TypeEx != "60100")
            {
                return fieldValue;
            }

            fieldValue = oForm.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return fieldValue;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // Blank values are never compared, so any number of employees may leave a PDC field
            // empty.
            if (string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }

            var oQueryManager = new QueryManager();
            string sqlQuery = string.Empty;
            // Single quotes are doubled so the value stays inside the SQL string literal, for
            // example O'Neil becomes O''Neil.
            string escapedValue = fieldValue.Replace("'", "''");
            if (this.employeeId > 0)
            {
                // UPPER on both sides makes the match case-insensitive, so "abc" and "ABC"
                // collide. With employeeId 7 and another row holding the same login, RecordCount
                // is 1 and the method returns false.
                sqlQuery = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField, escapedValue, this.employeeId.ToString());
            }
            else
            {
                sqlQuery = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField, escapedValue);
            }

            oQueryManager.CommandText = sqlQuery;
            // The using block disposes the recordset whichever return is taken.
            using (CTRecordset rs = oQueryManager.Execute(string.Empty))
            {
                if (rs.RecordCount > 0)
                {
                    return false;
                }

                return true;
            }
        }

        private void ValidateUniqueIDs(string formUID)
        {
            // All three checks run even after one fails, so each duplicate field shows its own
            // message; each failure calls SetBubbleEvent(false) on the event being handled.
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
