/*
 * Keeps a per-employee calendar document in step with the employee master data form, and stops
 * saves that would duplicate its PDC login, barcode or RFID values. The Before handlers for add
 * and update read the employee key from the form's OHEM data source into the shared employeeId and
 * isRetrieved fields, then run the uniqueness checks. The delete Before handler only reads the
 * key. The After handlers for add and delete act only when the action succeeded: they create or
 * remove the calendar for that key, then reset both fields. The delete path therefore depends on
 * its Before handler having run for the same record first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.Calendars;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Start with no employee captured so the After handlers skip calendar work until a key
        /// has been read for the current event.
        /// </summary>
        public EmployeeMasterDataDataEventHandler() : base()
        {
            employeeId = -1;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The key is read before validation because IsPdcIDUnique uses employeeId to leave
                // the record itself out of its duplicate search.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (System.Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Nothing happens when the add failed, and employeeId then keeps the value read in
                // the Before handler until the next Retrieve call overwrites it.
                if (businessObjectInfo.ActionSuccess)
                {
                    // The key of the new record is read from the event's object key; a key of
                    // zero or below, or none read at all, reports a creation error and no
                    // calendar is made.
                    RetrieveAddedEmployeeId(businessObjectInfo.ObjectKey);
                    if (isRetrieved && employeeId > 0)
                    {
                        try
                        {
                            // The new calendar is tied to the employee only through U_EmployeeId.
                            // A non-zero result from Add is reported as a creation error rather
                            // than thrown.
                            IEmployeeCalendar calendarDocument = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.upcEmployeeCalendar);
                            calendarDocument.U_EmployeeId = employeeId;
                            if (calendarDocument.Add() != 0)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                            }
                        }
                        catch (System.Exception ex)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            // Resetting here, after success, failure or exception alike, keeps a
                            // key from one event from carrying into the next After handler.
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
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // As with add, the form's own key lets an update keep its existing PDC values
                // without them counting as duplicates of itself.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (System.Exception ex)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only the key is captured here; the calendar is removed with this key in
                // OnFormDataDeleteAfter.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
            }
            catch (System.Exception ex)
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
                    // If no positive key was captured before the delete, no calendar lookup is
                    // tried and a delete error is shown.
                    if (isRetrieved && employeeId > 0)
                    {
                        try
                        {
                            IEmployeeCalendar calendarDocument = (IEmployeeCalendar)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.upcEmployeeCalendar);
                            // The calendar is looked up by employee key. A missing calendar and a
                            // failed Delete both show the same delete error message.
                            if (calendarDocument.GetByEmployeeId(employeeId))
                            {
                                if (calendarDocument.Delete() != 0)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                                }
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                            }
                        }
                        catch (System.Exception ex)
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
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits this handler to form type 60100, the same type given to EnableEvent and
                // checked again in RetrieveEmployeeId and GetPDCFieldValue.
                return businessObjectInfo.FormTypeEx == "60100";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads empID from row 0 of the OHEM data source into employeeId and sets isRetrieved. On
        /// any other form type, or when the value cannot be converted to an int (for example an
        /// empty string), it stores -1 and false, so callers can test both fields together.
        /// </summary>
        private void RetrieveEmployeeId(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);

            if (form.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }
            try
            {
                employeeId = System.Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                isRetrieved = true;
            }
            catch
            {
                employeeId = -1;
                isRetrieved = false;
            }
        }

        /// <summary>
        /// Parses the object key as XML and converts the trimmed text of its root element, so a
        /// root whose text is " 42 " gives 42. Any parse or conversion failure stores -1 and false,
        /// which the add handler reports as a creation error.
        /// </summary>
        private void RetrieveAddedEmployeeId(string objectKey)
        {
            try
            {
                System.Xml.XmlDocument keyDocument = new System.Xml.XmlDocument();
                keyDocument.LoadXml(objectKey);
                employeeId = System.Convert.ToInt32(keyDocument.DocumentElement.InnerText.Trim());
                isRetrieved = true;
            }
            catch
            {
                employeeId = -1;
                isRetrieved = false;
            }
        }

        /// <summary>
        /// Returns the named OHEM field from row 0 of the form's data source, or an empty string
        /// for any other form type. IsPdcIDUnique treats that empty string as unique.
        /// </summary>
        private string GetPDCFieldValue(string formUid, string ohemField)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            string result = string.Empty;

            if (form.TypeEx != "60100")
            {
                return result;
            }

            result = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
            return result;
        }

        /// <summary>
        /// An empty value is never queried, so any number of employees may leave these fields
        /// blank. Single quotes in the value are doubled before it is placed in the literal, so
        /// O'Neil becomes O''Neil. The field name is inserted as given. UPPER on both sides makes
        /// the comparison ignore case.
        /// </summary>
        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }
            string escapedValue = fieldValue.Replace("'", "''");
            QueryManager qm = new QueryManager();
            string query = string.Empty;
            // With a positive key the current record is excluded, so saving an employee with
            // unchanged values does not find itself. Without a positive key, any matching row
            // counts as a duplicate.
            if (employeeId > 0)
                query = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}", ohemField, escapedValue, employeeId.ToString());
            else
                query = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField, escapedValue);
            qm.CommandText = query;
            using (CTRecordset recordset = qm.Execute(string.Empty))
            {
                // Any returned row means another employee already holds the value.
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

        /// <summary>
        /// All three fields are checked even after one fails, so each duplicate gets its own
        /// message, and every failure passes false to SetBubbleEvent.
        /// </summary>
        private void ValidateUniqueIDs(string formUID)
        {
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
