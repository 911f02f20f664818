/*
 * Checks and maintains employee records on form type "60100", working from the form's OHEM data
 * source. Before an add or update it reads the record's empID and checks that the PDC login,
 * barcode and RFID values are not used by another OHEM row, calling SetBubbleEvent(false) when one
 * is. After a successful add it creates an employee calendar for the new empID. Before a delete it
 * stores the empID, and after a successful delete it finds and deletes that calendar. The
 * employeeId and isRetrieved fields carry the id from each Before handler to its After handler,
 * and the calendar steps reset them.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
  [EnableEvent("60100")]
  internal partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// -1 marks that no employee id is held yet; the calendar steps act only on ids above zero.
    /// </summary>
    public EmployeeMasterDataDataEventHandler() { this.employeeId = -1; }

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The id is read first because IsPdcIDUnique uses employeeId to leave the record itself
        // out of the duplicate search.
        this.RetrieveEmployeeId(businessObjectInfo.FormUID);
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
          // The id is read again now that the add has assigned it; the calendar is created only
          // when that id is positive, otherwise the user sees the creation error instead.
          this.RetrieveEmployeeId(businessObjectInfo.FormUID);
          if (this.isRetrieved && this.employeeId > 0)
          {
            try
            {
              // U_EmployeeId Refers to the employee id (OHEM.empID)
              var calendarTemp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
              calendarTemp.U_EmployeeId = this.employeeId;
              // A non-zero result from Add means the calendar was not created; the employee record
              // is still saved.
              if (calendarTemp.Add() != 0)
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
              // The id is reset so that a later event cannot reuse this employee's id.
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
        // Here employeeId is the existing record's id. For example, if employee 12 keeps its own
        // login, the search skips row 12 and finds no conflict.
        this.RetrieveEmployeeId(businessObjectInfo.FormUID);
        this.ValidateUniqueIDs(businessObjectInfo.FormUID);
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
        // The id is stored now so that OnFormDataDeleteAfter can find the calendar for this
        // employee.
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
              var calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
              // If no calendar exists for the employee, the user sees the same delete error as for
              // a failed delete.
              if (calendar.GetByEmployeeId(this.employeeId))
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

    /// <summary>
    /// Only events from form type "60100" reach the handlers above.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) { return businessObjectInfo.FormTypeEx == "60100"; }

    private void RetrieveEmployeeId(string formUid) {
      Form form = ConnectionHolder.Application.Forms.Item(formUid);
      // For any other form type the state is cleared, so a later After handler skips the calendar
      // work.
      if (form.TypeEx != "60100") {
        this.employeeId = -1;
        this.isRetrieved = false;
        return;
      }
      
      try
      {
        // The id comes from row 0 of the OHEM data source. An empty or non-numeric value makes
        // Convert.ToInt32 throw, and the catch below turns that into -1.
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
      string val = string.Empty;

      // The empty string returned for other forms counts as unique in IsPdcIDUnique, so no check
      // is made.
      if (form.TypeEx != "60100")
      {
        return val;
      }

      val = form.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);
      return val;
    }

    private bool IsPdcIDUnique(string ohemField, string fieldValue)
    {
      if (String.IsNullOrEmpty(fieldValue))
      {
        return true;
      }

      // Single quotes are doubled so the value can sit inside the quoted SQL literal; the field
      // name is inserted as given.
      string escapedValue = fieldValue.Replace("'", "''");
      QueryManager qm = new QueryManager();
      string queryTemplate = String.Empty;
      // For a new record the id is not positive, so every row is searched; otherwise the record's
      // own row is excluded.
      if (employeeId > 0)
      {
        // UPPER on both sides makes the match ignore case, so "abc" and "ABC" clash.
        queryTemplate = "SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}";
        qm.CommandText = string.Format(queryTemplate, ohemField, escapedValue, this.employeeId.ToString());
      }
      else
      {
        queryTemplate = "SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')";
        qm.CommandText = string.Format(queryTemplate, ohemField, escapedValue);
      }
      using (CTRecordset rs = qm.Execute(string.Empty))
      {
        // Any matching row means another employee already uses the value.
        if (rs.RecordCount > 0)
        {
          return false;
        }
        return true;
      }
    }

    private void ValidateUniqueIDs(string formUID)
    {
      // The three checks run separately, so one save can show several messages and call
      // SetBubbleEvent(false) more than once.
      if (!IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
      {
        StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", BoMessageTime.bmt_Short, true);
        SetBubbleEvent(false);
      }

      if (!IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
      {
        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", BoMessageTime.bmt_Short, true);
        SetBubbleEvent(false);
      }

      if (!IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
      {
        StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", BoMessageTime.bmt_Short, true);
        SetBubbleEvent(false);
      }
    }
  }
}
