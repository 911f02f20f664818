/*
 * Keeps an employee calendar document in step with the employee master data records on form type
 * 60100, and rejects duplicate PDC identifiers. Before add, update and delete, the handler reads
 * the employee's empID from the form's OHEM data source into the employeeId and isRetrieved
 * fields. Before add and update, it also checks the PDC login, barcode and RFID values against
 * other OHEM rows, and cancels the action by setting the bubble event to false when a value
 * clashes. After a successful add it creates a calendar for that employee. After a successful
 * delete it looks up that employee's calendar and deletes it. The add and delete After handlers
 * reset the shared fields once they have used them.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler()
        {
            // -1 means no employee has been read yet, and the After handlers require a positive
            // id, so a fresh handler does no calendar work.
            employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The id is read before validation so that IsPdcIDUnique can exclude this employee's
            // own row whenever the id is positive.
            RetrieveEmployeeId(businessObjectInfo.FormUID);
            ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // If the id was not read or is not positive, for example -1 after a failed
                // conversion, no calendar is created and the error message is shown instead.
                if (isRetrieved && employeeId > 0)
                {
                    try
                    {
                        var calendar = API.Core.Factory.UdoFactoryClass.CreateDocument<API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar>();
                        calendar.U_EmployeeId = employeeId;

                        if (calendar.Add() != 0)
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
                        // Resetting in finally means a later After event cannot reuse this
                        // employee's id, whether Add succeeded, failed or threw.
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
            // Delete needs only the id, so no uniqueness check runs here.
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
                        var calendar = API.Core.Factory.UdoFactoryClass.CreateDocument<API.Documents.Calendars.EmployeeCalendar.IEmployeeCalendar>();

                        // A false result means no calendar was loaded for this id, and it is
                        // reported with the same message as a failed Delete.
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

        private void RetrieveEmployeeId(string formUid)
        {
            SAPbouiCOM.Form objForm = (SAPbouiCOM.Form)ConnectionHolder.Application.Forms.Item(formUid);
            // Forms of any other type leave the fields cleared, so the After handlers skip
            // calendar work.
            if (objForm.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }
            try
            {
                // Reads row 0 of OHEM. A value that does not parse as an integer makes Convert
                // throw, and the catch then gives -1 and not retrieved.
                employeeId = Convert.ToInt32(objForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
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
            SAPbouiCOM.Form objForm = (SAPbouiCOM.Form)ConnectionHolder.Application.Forms.Item(formUid);
            string ohemValue = string.Empty;

            if (objForm.TypeEx != "60100")
            {
                // The empty string returned here counts as unique in IsPdcIDUnique, so other form
                // types pass validation.
                return ohemValue;
            }

            ohemValue = objForm.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);

            return ohemValue;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // Empty values are not checked, so any number of employees may leave a PDC field
            // blank.
            if (string.IsNullOrEmpty(fieldValue))
                return true;

            QueryManager qmgr = new QueryManager();
            string querry = string.Empty;
            // Doubling single quotes keeps the value inside the SQL string literal. The field name
            // is inserted as given by ValidateUniqueIDs.
            string escapedValue = fieldValue.Replace("'", "''");

            // With a known id, say 42, only rows other than empID 42 count, so saving an unchanged
            // record does not clash with itself. Without one, every matching row counts.
            if (employeeId > 0)
            {
                // UPPER on both sides makes the match case-insensitive, so "abc" clashes with
                // "ABC".
                querry = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField, escapedValue, employeeId.ToString());
            }
            else
            {
                querry = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField, escapedValue);
            }


            qmgr.CommandText = querry;

            using (CTRecordset recordset = qmgr.Execute(string.Empty))
            {
                // Any matching row, even one, makes the value a duplicate.
                if (recordset.RecordCount > 0)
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
            // All three checks run even after one fails, so the user may see up to three messages.
            // Any failure cancels the add or update.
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to events from form type 60100.
            return businessObjectInfo.FormTypeEx == "60100";
        }
    }
}
