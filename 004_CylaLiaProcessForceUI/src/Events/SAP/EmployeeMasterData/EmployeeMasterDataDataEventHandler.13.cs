/*
 * Keeps an employee calendar record in step with the employee master data form, type "60100".
 * Before an add or update, it reads the employee id from the form's OHEM data source and checks
 * that three PDC identifier fields are not held by another employee; if any is, it stops the event
 * from going on. After a successful add it creates a calendar for the employee, and after a
 * successful delete it finds and deletes that employee's calendar. The Before handlers pass the id
 * to the After handlers through the employeeId and isRetrieved fields, so each After handler
 * depends on its Before handler having run first.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Items.Employee;
using PostSharp.Patterns.Diagnostics;
using System.Xml;
namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
	[ExtremelyVerboseLog]
    partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler()
        {
            // -1 means no employee id has been read yet; every later check requires a positive id,
            // so -1 never reaches a calendar or a query exclusion.
            this.employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The id is read before validation because IsPdcIDUnique leaves out the current
                // employee's own row only when employeeId is positive.
                this.RetrieveEmployeeId(businessObjectInfo.FormUID);
                this.ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (Exception)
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
                    // The id is read before the add, when a new record may not have one yet, so it
                    // is then taken from the key of the added record; if it is still not positive,
                    // the else branch only shows the creation error and makes no calendar.
                    if (this.employeeId <= 0 && !string.IsNullOrEmpty(businessObjectInfo.ObjectKey))
                    {
                        XmlDocument keyDocument = new XmlDocument();
                        // The key is parsed as XML and the inner text of its root element is taken
                        // as the id; root text "42" gives addedId 42, while non-numeric or
                        // non-positive text leaves the id unchanged.
                        keyDocument.LoadXml(businessObjectInfo.ObjectKey);
                        int addedId;
                        if (int.TryParse(keyDocument.DocumentElement.InnerText, out addedId) && addedId > 0)
                        {
                            this.employeeId = addedId;
                            this.isRetrieved = true;
                        }
                    }
                    if (this.isRetrieved && this.employeeId > 0)
                    {
                        try
                        {
                            // Only the employee id is set on the new calendar before Add, and any
                            // non-zero return from Add is treated as a failure.
                            IEmployeeCalendar employeeCalendar = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NewEmployeeCalendarDocument);
                            employeeCalendar.U_EmployeeId = this.employeeId;

                            if (employeeCalendar.Add() != 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                            }
                        }
                        catch (Exception exc)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }
                        finally
                        {
                            // Resetting here, even when creation throws, keeps a later add or
                            // delete from reusing this employee's id.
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
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An existing record already has a positive empID, so the uniqueness queries leave
                // out its own row and unchanged values pass.
                this.RetrieveEmployeeId(businessObjectInfo.FormUID);
                this.ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs after an update, so the id read by OnFormDataUpdateBefore stays in
            // employeeId until another handler overwrites or resets it.
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A delete reads the id only, with no uniqueness check, so that
                // OnFormDataDeleteAfter knows whose calendar to remove.
                this.RetrieveEmployeeId(businessObjectInfo.FormUID);
            }
            catch (Exception)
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
                            IEmployeeCalendar employeeCalendar = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NewEmployeeCalendarDocument);
                            // If no calendar is found for the employee, the same message is shown
                            // as for a failed delete.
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
                        catch (Exception exc)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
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
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only business object events from forms of type "60100" are handled; every other
                // form returns false.
                return (businessObjectInfo.FormTypeEx == "60100");
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void RetrieveEmployeeId(string formUid)
        {
            // The open form is looked up by its UID, and any other form type clears the shared id
            // instead of reading data.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(formUid);
            if (form.TypeEx != "60100")
            {
                this.employeeId = -1;
                this.isRetrieved = false;
                return;
            }
            try
            {
                // empID is read from the first row of the OHEM data source. A value that
                // Convert.ToInt32 cannot parse, such as an empty string, throws and falls into the
                // catch, which leaves the id at -1.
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
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(formUid);
            string result = string.Empty;
            // For a form of another type the empty string is returned, and IsPdcIDUnique treats
            // that as unique.
            if (form.TypeEx != "60100")
            {
                return result;
            }
            result = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return result;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            // A blank value counts as unique, so any number of employees may leave a PDC field
            // empty.
            if (string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }
            QueryManager qm = new QueryManager();
            string qry = string.Empty;
            // Single quotes are doubled so the value stays one SQL string literal: "a'b" becomes
            // "a''b". The column name is inserted as given and comes only from the constant names
            // passed by ValidateUniqueIDs.
            string escapedValue = fieldValue.Replace("'", "''");
            if (this.employeeId > 0)
            {
                // UPPER on both sides makes the match case-insensitive, so "abc" clashes with
                // "ABC". For employee 7, the "empID <> 7" clause keeps its own stored value from
                // counting as a duplicate.
                qry = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField, escapedValue, this.employeeId.ToString());
            }
            else
            {
                qry = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField, escapedValue);
            }
            qm.CommandText = qry;
            using (CTRecordset qr = qm.Execute(string.Empty))
            {
                // One matching row of any other employee is enough to make the value not unique.
                if (qr.RecordCount > 0)
                {
                    return false;
                }
                return true;
            }
        }

        private void ValidateUniqueIDs(string formUID)
        {
            // All three checks run even after one fails, so each duplicated field shows its own
            // message; any failure sets the bubble event to false, which stops the add or update.
            if (!this.IsPdcIDUnique("U_PDC_LOGIN", this.GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
            if (!IsPdcIDUnique("U_PDC_BARCODE", this.GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
            if (!IsPdcIDUnique("U_PDC_RFID_UID", this.GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
        }
    }
}
