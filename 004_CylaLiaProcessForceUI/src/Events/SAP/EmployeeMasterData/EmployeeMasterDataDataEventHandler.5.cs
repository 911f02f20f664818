/*
 * Guards employee saves on form type 60100 and keeps a matching employee calendar in step with
 * each employee. Before an add or update, it reads the employee's empID from the form's OHEM data
 * source. It then blocks the save if any of three PDC identifier fields already belongs to another
 * employee. After a successful add, it creates a calendar document for that ID. After a successful
 * delete, it looks up that calendar and deletes it. The before handlers store the ID in employeeId
 * and isRetrieved, which the after handlers read and then reset, so each after event relies on its
 * before event having run on this instance.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    internal partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
    {
        public EmployeeMasterDataDataEventHandler()
        {
            // -1 means no employee has been read yet, and the after handlers act only on a value
            // above zero.
            employeeId = -1;
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //Do not allow with the same PDC IDs
                RetrieveEmployeeId(businessObjectInfo.FormUID);
                // This must run after RetrieveEmployeeId, because the uniqueness query uses
                // employeeId to leave out the employee's own row.
                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
            
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    // If the before handler did not produce a positive ID, no calendar is created
                    // and a creation error is shown instead.
                    if (isRetrieved && employeeId > 0)
                    {
                        try
                        {
                            // The new calendar is linked to the employee only through
                            // U_EmployeeId.
                            IEmployeeCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendarDocument);
                            calendar.U_EmployeeId = employeeId;
                            // A non-zero result from Add means failure, which is only reported,
                            // and the employee stays added.
                            if(calendar.Add() != 0)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                            }
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            
                        }
                        finally
                        {
                            // Resetting in finally clears the ID whether Add succeeded, failed or
                            // threw, so a later event cannot reuse a stale ID.
                            employeeId = -1;
                            isRetrieved = false;
                        }
                    }
                    else
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
                    }
                }
            }catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //Do not allow with the same PDC IDs
                RetrieveEmployeeId(businessObjectInfo.FormUID);
                // An update re-runs the same three uniqueness checks as an add.
                ValidateUniqueIDs(businessObjectInfo.FormUID);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //nothing do 
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A delete needs only the ID, which is read here so the after handler knows which
                // calendar to remove.
                RetrieveEmployeeId(businessObjectInfo.FormUID);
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
                    if (isRetrieved && employeeId > 0)
                    {
                        try
                        {
                            IEmployeeCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendarDocument);
                            // A false result means no calendar was found for this employee, which
                            // is reported the same way as a failed Delete.
                            if(calendar.GetByEmployeeId(employeeId))
                            {
                                if(calendar.Delete() != 0)
                                {
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                                }
                            }
                            else
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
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
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void RetrieveEmployeeId(string formUid)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            // On any other form type the state is cleared, so the after handlers skip calendar
            // work.
            if (form.TypeEx != "60100")
            {
                employeeId = -1;
                isRetrieved = false;
                return;
            }

            try
            {
                // This reads empID from row 0 of OHEM, so "12" gives 12, while text that is not an
                // integer throws and is handled by the catch below.
                employeeId = Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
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
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            string fieldValue = string.Empty;

            // Other form types get an empty value, which IsPdcIDUnique treats as unique.
            if (form.TypeEx != "60100")
            {
                return fieldValue;
            }

            fieldValue = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);

            return fieldValue;
        }

        private bool IsPdcIDUnique(string ohemField, string fieldValue)
        {

            // Blank values are never queried, so any number of employees may leave a PDC field
            // empty.
            if (string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }

            var queryManager = new QueryManager();

            string queryFormat = string.Empty;
            // Doubling single quotes keeps the value inside the SQL string literal, so ab'c
            // becomes ab''c.
            string escapedValue = fieldValue.Replace("'", "''");

            // With a positive ID, the employee's own row is excluded, so re-saving unchanged
            // values does not conflict with itself; otherwise any matching row is a conflict.
            // UPPER on both sides makes "abc" and "ABC" collide.
            if(employeeId > 0)
            {
                queryFormat = "SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}";
                queryFormat = string.Format(queryFormat, ohemField, escapedValue,employeeId.ToString());
            }

            else
            {
                queryFormat = "SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')";
                queryFormat = string.Format(queryFormat, ohemField, escapedValue);
            }
            queryManager.CommandText = queryFormat;

            using (var recordSet = queryManager.Execute(string.Empty))
            {
               // Any returned row means another employee already holds this value.
               if(recordSet.RecordCount > 0)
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
        /// The three checks run independently, so each conflicting field gets its own message. Any
        /// failure sets the bubble event to false, which stops the add or update.
        /// </summary>
        private void ValidateUniqueIDs(string formUID)
        {
            //PDC_LOGIN
            if(!IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);

            }

            //U_PDC_BARCODE
            if (!IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }

            //U_PDC_RFID_UID
            if (!IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", SAPbouiCOM.BoMessageTime.bmt_Short, true);
                this.SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This restricts the handler to form type 60100, the same type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "60100";
        }
    }
}
