/*
 * Keeps an employee calendar record in step with employee master data on form type 60100, and
 * stops saves whose PDC login, barcode or RFID value is already used by another employee. Before
 * an add, update or delete, the employee ID is read into fields shared by all events, and the
 * matching after-event uses it and then resets it. After a successful add, the ID comes from the
 * saved object's key and a calendar is created; after a successful delete, the calendar found by
 * that ID is removed. The uniqueness checks query OHEM without regard to case and leave out the
 * current employee when its ID is known.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;
using System;
using System.Xml;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    internal partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// -1 with isRetrieved left false means no ID has been read; both after-handlers treat that
        /// as "no calendar work possible".
        /// </summary>
        public EmployeeMasterDataDataEventHandler() : base()
        {
            this.employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // For a new employee empID is usually blank, so the conversion fails and the ID
                // stays -1; the uniqueness queries then check every existing employee.
                this.RetrieveEmployeeId(businessObjectInfo.FormUID);
                // Must follow the ID read, because IsPdcIDUnique uses employeeId to leave the
                // record being saved out of the duplicate search.
                this.ValidateUniqueIDs(businessObjectInfo.FormUID);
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
                    // The object key, not the form, supplies the ID here, because the new empID is
                    // only assigned once the add has gone through.
                    this.RetrieveEmployeeIdFromKey(businessObjectInfo.ObjectKey);
                    // If no positive ID is read from the saved record's key, no calendar is made and only a
                    // status bar error shows; the employee stays saved.
                    if (this.isRetrieved && this.employeeId > 0)
                    {
                        try
                        {
                            IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFEmployeeCalendar);
                            employeeCalendar.U_EmployeeId = this.employeeId;

                            // A nonzero result means the calendar add failed; only a message is
                            // shown, and the employee record is not rolled back.
                            if (employeeCalendar.Add() != 0)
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
                            // Clearing the ID in finally keeps a later event from acting on this
                            // employee's stale ID.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.RetrieveEmployeeId(businessObjectInfo.FormUID);
                this.ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates need no calendar work; the ID read in OnFormDataUpdateBefore is left set until
        /// another before-event overwrites it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The ID must be taken before the delete, while the OHEM row is still on the form;
                // OnFormDataDeleteAfter depends on this stored value.
                this.RetrieveEmployeeId(businessObjectInfo.FormUID);
            }
            catch (Exception ex)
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
                    if (this.isRetrieved && this.employeeId > 0)
                    {
                        try
                        {
                            IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFEmployeeCalendar);

                            // If no calendar is linked to the employee, an error message is shown,
                            // but the employee is already deleted by this point.
                            if (employeeCalendar.GetByEmployeeId(this.employeeId))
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
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits handling to form type 60100, the same type named in the EnableEvent
                // attribute.
                return businessObjectInfo.FormTypeEx == "60100";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void RetrieveEmployeeId(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            // For any other form type the ID is cleared, so the after-handlers do nothing but show
            // their error message.
            if (form.TypeEx != "60100")
            {
                this.employeeId = -1;
                this.isRetrieved = false;
                return;
            }
            try
            {
                // Reads row 0 of OHEM; text such as "15" gives 15, while blank or non-numeric text
                // throws and falls to -1.
                this.employeeId = Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                this.isRetrieved = true;
            }
            catch
            {
                this.employeeId = -1;
                this.isRetrieved = false;
            }
        }

        private void RetrieveEmployeeIdFromKey(string objectKey)
        {
            try
            {
                XmlDocument keyXml = new XmlDocument();
                keyXml.LoadXml(objectKey);
                // InnerText joins all text under the key's root element, so a key whose one
                // element holds " 15 " yields 15 after Trim.
                this.employeeId = Convert.ToInt32(keyXml.DocumentElement.InnerText.Trim());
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
            // An empty value from another form type counts as unique in IsPdcIDUnique, so that
            // check passes.
            if (form.TypeEx != "60100")
            {
                return fieldValue;
            }
            fieldValue = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return fieldValue;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // A blank PDC field never clashes, so several employees may leave it empty.
            if (string.IsNullOrEmpty(fieldValue))
                return true;

            // Doubles single quotes so the value stays inside the SQL string literal, for example
            // O'Neil becomes O''Neil; the column name comes only from the fixed names passed by
            // ValidateUniqueIDs.
            string escapedValue = fieldValue.Replace("'", "''");
            QueryManager oQuery = new QueryManager();
            string queryString = string.Empty;
            // With a known ID, the employee's own row is left out, so re-saving an unchanged value
            // doesn't clash with itself.
            if (this.employeeId > 0)
            {
                queryString = string.Format(@"SELECT ""empID"" FROM ""OHEM"" WHERE UPPER(""{0}"") = UPPER('{1}') AND ""empID"" <> {2}", ohemField, escapedValue, this.employeeId.ToString());
            }
            else
            {
                queryString = string.Format(@"SELECT ""empID"" FROM ""OHEM"" WHERE UPPER(""{0}"") = UPPER('{1}')", ohemField, escapedValue);
            }
            oQuery.CommandText = queryString;
            using (CTRecordset rs = oQuery.Execute(string.Empty))
            {
                // Any matching row, even one, means the value is already taken.
                if (rs.RecordCount > 0)
                    return false;
                return true;
            }
        }

        private void ValidateUniqueIDs(string formUID)
        {
            // All three checks always run, so each duplicate field gets its own message;
            // SetBubbleEvent(false) cancels the pending add or update.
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
