/*
 * Keeps an employee calendar in step with employee records on form type 60100 and enforces unique
 * PDC identifiers. Each add, update and delete before-handler reads empID from the OHEM data
 * source into the employeeId and isRetrieved fields. Add and update also reject the save when the
 * PDC login, barcode or RFID value is already used by another employee. After a successful add or
 * delete, the after-handler creates or deletes the DORBEFEN_OEMC calendar for that employeeId and
 * resets both fields, so it relies on the matching before-handler having run first.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    using System;
    using System.Data.Common;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;

    [EnableEvent("60100")]
    internal partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// -1 marks that there is no employee; every consumer checks employeeId &gt; 0.
        /// </summary>
        public EmployeeMasterDataDataEventHandler()
        {
            employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            // RetrieveEmployeeId must come first, because IsPdcIDUnique reads employeeId to leave
            // the record being saved out of its duplicate search.
            ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing happens when the add failed, so the fields keep the before-handler's values
            // until the next before-handler overwrites them.
            if (businessObjectInfo.ActionSuccess)
            {
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEMC) as IEmployeeCalendar;
                        employeeCalendar.U_EmployeeId = employeeId;
                        // A nonzero return from Add means the calendar was not created. The
                        // employee record itself is already saved and is left as it is.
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
                        // Resetting in finally means an after-event with no new before-event finds
                        // isRetrieved false and reports an error rather than reusing the old id.
                        employeeId = -1;
                        isRetrieved = false;
                    }
                }
                else
                {
                    // Reached when the id could not be read, for example when empID was empty and
                    // Convert.ToInt32 threw, or when it was not positive.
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
                        IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEMC) as IEmployeeCalendar;
                        // A missing calendar and a failed Delete report the same error message.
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
            return businessObjectInfo.FormTypeEx == "60100";
        }

        /// <summary>
        /// Only form type 60100 yields an id. Any other form, or an empID that does not convert to
        /// Int32 (an empty string throws), leaves employeeId at -1 with isRetrieved false.
        /// </summary>
        private void RetrieveEmployeeId(string formUid)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(formUid);
            if (form.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }
            try
            {
                employeeId = Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                isRetrieved = true;
            }
            catch
            {
                employeeId = -1;
                isRetrieved = false;
            }
        }

        /// <summary>
        /// Returns the field from row 0 of the form's OHEM data source. A form not of type 60100
        /// gives an empty string, which IsPdcIDUnique treats as unique.
        /// </summary>
        private string GetPDCFieldValue(string formUid, string ohemField)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(formUid);
            string result = string.Empty;
            if (form.TypeEx != "60100")
            {
                return result;
            }
            result = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return result;
        }

        /// <summary>
        /// Empty input counts as unique, so employees may leave these identifiers blank.
        /// </summary>
        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }
            QueryManager queryManager = new QueryManager();
            string qry = string.Empty;
            // Doubling single quotes keeps the value inside the SQL string literal, e.g. ab'c
            // becomes ab''c. UPPER on both sides makes the match case-insensitive.
            string escapedValue = fieldValue.Replace("'", "''");
            // With a positive id, that employee's own row is excluded: for employeeId 12 the query
            // adds empID <> 12, so re-saving employee 12 does not match itself. Otherwise every
            // matching row counts as a duplicate.
            if (employeeId > 0)
            {
                qry = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField, escapedValue, employeeId.ToString());
            }
            else
            {
                qry = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField, escapedValue);
            }
            queryManager.CommandText = qry;
            using (CTRecordset rs = queryManager.Execute(string.Empty))
            {
                // Any matching row makes the value non-unique; the using block disposes the
                // recordset on both returns.
                if (rs.RecordCount > 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// All three checks run even after one fails, so several messages can appear, and any
        /// failure cancels the save through SetBubbleEvent(false).
        /// </summary>
        private void ValidateUniqueIDs(string formUID)
        {
            if (!IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }
            if (!IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }
            if (!IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                SetBubbleEvent(false);
            }
        }
    }
}
