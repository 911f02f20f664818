/*
 * Handles data events from the form of type "60100", which is bound to the OHEM data source.
 * Before an add or update it reads the form's empID into the shared employeeId and isRetrieved
 * fields, then cancels the action if the PDC login, barcode or RFID value is already held by
 * another employee. After a successful add it creates an employee calendar document for that
 * employee. After a successful delete it finds that employee's calendar and deletes it. Each After
 * handler relies on its Before handler having filled the shared fields, and resets them once it
 * has used them.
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

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    internal partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler()
        {
            // -1 means no employee is known. The After handlers act only when employeeId is above
            // zero.
            this.employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The ID is read before validation so that the uniqueness query can leave out this
            // employee's own row.
            this.RetrieveEmployeeId(businessObjectInfo.FormUID);

            this.ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // If the ID was not read, or is not positive, only an error message is shown, even
                // though the add itself succeeded.
                if (this.isRetrieved && this.employeeId > 0)
                {
                    try
                    {
                        // The new calendar is linked to the employee through U_EmployeeId. A
                        // non-zero result from Add counts as failure.
                        IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pf_EmployeeCalendar) as IEmployeeCalendar;
                        employeeCalendar.U_EmployeeId = employeeId;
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
                        // Resetting here keeps a later event from reusing this employee's ID.
                        this.employeeId = -1;
                        this.isRetrieved = false;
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
            this.RetrieveEmployeeId(businessObjectInfo.FormUID);

            this.ValidateUniqueIDs(businessObjectInfo.FormUID);
        }

        /// <summary>
        /// Nothing happens after an update. The fields set by OnFormDataUpdateBefore stay until the
        /// next Before handler overwrites them.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the ID is captured, because a record that is being removed needs no uniqueness
            // check.
            this.RetrieveEmployeeId(businessObjectInfo.FormUID);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                if (this.isRetrieved && this.employeeId > 0)
                {
                    try
                    {
                        IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pf_EmployeeCalendar) as IEmployeeCalendar;
                        // If no calendar exists for the employee, the same delete error is shown
                        // as when Delete fails.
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
                        this.employeeId = -1;
                        this.isRetrieved = false;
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
            // Only events whose form type is "60100" are processed.
            bool handled = businessObjectInfo.FormTypeEx == "60100";

            return handled;
        }

        private void RetrieveEmployeeId(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            // For any other form the state is cleared, so the After handlers take their error
            // branch.
            if (form.TypeEx != "60100")
            {
                this.employeeId = -1;
                this.isRetrieved = false;
                return;
            }

            try
            {
                // empID comes from row 0 of OHEM. An empty or non-numeric value makes
                // Convert.ToInt32 throw, and the catch then clears the state.
                this.employeeId = Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                this.isRetrieved = true;
            }
            catch
            {
                this.employeeId = -1;
                this.isRetrieved = false;
            }
        }

        private string GetPDCFieldValue(string formUid, string ohemField)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            string fieldValue = string.Empty;
            if (form.TypeEx != "60100")
            {
                return fieldValue;
            }
            // For a form of another type the result stays an empty string, which IsPdcIDUnique
            // treats as unique.
            fieldValue = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);

            return fieldValue;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            //if string is empty we nothing to check - provided ids can be null
            if (string.IsNullOrEmpty(fieldValue)) return true;

            // Single quotes are doubled so the value can sit inside an SQL string literal. For
            // example, O'Neil becomes O''Neil. Comparing under UPPER makes the check ignore case,
            // so "ab12" matches "AB12".
            string escapedValue = fieldValue.Replace("'", "''");
            QueryManager qM = new QueryManager();
            string q = string.Empty;
            // When employeeId is, for example, 7, the query adds "empID" <> 7. This lets an
            // unchanged employee be saved without matching its own row.
            if (employeeId > 0)
            {
                q = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField, escapedValue, employeeId.ToString());
            }
            else
            {
                q = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField, escapedValue);
            }
            qM.CommandText = q;
            using (CylaLia.Core.DI.Database.CTRecordset recordSet = qM.Execute(string.Empty))
            {
                // Any returned row means another employee already holds this value.
                if (recordSet.RecordCount > 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// All three checks run even after one fails, so every duplicate gets its own message. Each
        /// failure calls SetBubbleEvent(false), which cancels the add or update.
        /// </summary>
        private void ValidateUniqueIDs(string formUID)
        {
            if (!this.IsPdcIDUnique("U_PDC_LOGIN", this.GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
            if (!this.IsPdcIDUnique("U_PDC_BARCODE", this.GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
            if (!this.IsPdcIDUnique("U_PDC_RFID_UID", this.GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
        }
    }
}
