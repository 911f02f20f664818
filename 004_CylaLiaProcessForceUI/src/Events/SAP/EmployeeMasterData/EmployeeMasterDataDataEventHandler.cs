/*
 * Keeps an employee calendar in step with the employee records edited on form type 60100, and
 * keeps three identification values unique across employees. Before an add or update, the handler
 * reads the employee's empID from the form's OHEM data source. It then cancels the action when the
 * PDC login, barcode or RFID value is already held by another employee. After a successful add, it
 * creates a calendar for the new empID. The delete handlers work as a pair: the before handler
 * stores the empID in the shared employeeId and isRetrieved state, and the after handler deletes
 * that employee's calendar and then clears the state.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.EventArgs;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Logging;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
	[EnableEvent("60100")]
	partial class EmployeeMasterDataDataEventHandler : ApplicationDataEvent
	{

		public EmployeeMasterDataDataEventHandler()
		{
			// -1 marks that no empID has been read; every calendar step and uniqueness query
			// treats only values above 0 as a real employee.
			employeeId = -1;
		}


		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The empID must be read first, because IsPdcIDUnique uses it to leave the edited
				// record out of the duplicate search.
				RetrieveEmployeeId(businessObjectInfo.FormUID);
				ValidateUniqueIDs(businessObjectInfo.FormUID);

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
					// The empID is assigned by the add, so it is read again here; the calendar is
					// only created when a positive empID was read.
					RetrieveEmployeeId(businessObjectInfo.FormUID);
					if (isRetrieved && employeeId > 0)
					{
						try
						{
							// The new calendar is linked to the employee only through
							// U_EmployeeId, which is why the lookup on delete goes by employee id.
							IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfud_EmployeeCalendar);
							employeeCalendar.U_EmployeeId = employeeId;

							// Only a return of 0 counts as success; any other value shows the
							// error message but does not undo the employee add.
							int ret = employeeCalendar.Add();
							if (ret != 0)
								StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
						}
						catch (Exception ex)
						{
							StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationException");
							Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
						}
						finally
						{
							// The state is cleared whether the add succeeds or throws, so an empID
							// from this event cannot drive a later calendar step.
							employeeId = -1;
							isRetrieved = false;
						}
					}
					else
						StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarCreationError");
				}
			}
			catch (Exception)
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
			catch (Exception)
			{

				throw;
			}

		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{ }
			catch (Exception)
			{

				throw;
			}

		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{

			try
			{
				// The empID is captured while the record still exists, so OnFormDataDeleteAfter
				// knows which employee's calendar to remove.
				RetrieveEmployeeId(businessObjectInfo.FormUID);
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
					// This relies on the empID stored by OnFormDataDeleteBefore; if that read
					// failed or returned 0, no calendar is touched and only the error message is
					// shown.
					if (isRetrieved && employeeId > 0)
					{
						try
						{
							IEmployeeCalendar employeeCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfud_EmployeeCalendar);
							if (employeeCalendar.GetByEmployeeId(employeeId))
							{
								int ret = employeeCalendar.Delete();
								if (ret != 0)
									StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
							}
							else
								StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteError");
						}
						catch (Exception ex)
						{
							StatusBarTools.DisplayMessage("DORBEFEN_EmployeeCalendarDeleteException");
							Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
			catch (Exception)
			{

				throw;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				bool result = false;
				// Restricts the handler to form type 60100, the same type the helpers check again
				// before touching the form.
				result = businessObjectInfo.FormTypeEx == "60100";
				return result;
			}
			catch (Exception)
			{

				throw;
			}


		}

		private void RetrieveEmployeeId(string formUid)
		{
			SAPbouiCOM.Form currentForm = ConnectionHolder.Application.Forms.Item(formUid);
			// On a form of any other type, the state is reset rather than left holding a previous
			// employee's id.
			if (currentForm.TypeEx != "60100")
			{
				employeeId = -1;
				isRetrieved = false;
				return;
			}
			try
			{
				// Row 0 of OHEM is read; a value that Convert.ToInt32 cannot parse ends in the
				// catch below, which marks the id as not retrieved.
				employeeId = Convert.ToInt32(currentForm.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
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
			SAPbouiCOM.Form currentForm = ConnectionHolder.Application.Forms.Item(formUid);
			string retVal = string.Empty;
			if (currentForm.TypeEx != "60100")
			{
				return retVal;
			}

			// Returns the raw string from row 0; on any other form type the result is empty, which
			// IsPdcIDUnique treats as unique.
			retVal = currentForm.DataSources.DBDataSources.Item("OHEM").GetValue(ohemField, 0);

			return retVal;
		}

		private bool IsPdcIDUnique(string ohemField, string fieldValue)
		{
			// empty values are allowed, ignore those

			if (String.IsNullOrEmpty(fieldValue))
			{
				return true;
			}

			QueryManager qm = new QueryManager();

			// Doubling each single quote keeps the value inside the SQL literal, for example a'b
			// becomes a''b.
			string escapedValue = fieldValue.Replace("'", "''");
			string command = string.Empty;
			// With employeeId 12, rows of employee 12 are excluded, so saving an unchanged record
			// does not clash with itself. UPPER on both sides makes abc and ABC count as the same
			// value.
			if (employeeId > 0)
			{
				command = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}') AND \"empID\" <> {2}" , ohemField , escapedValue , employeeId.ToString());

			}
			else
			{
				command = string.Format("SELECT \"empID\" FROM \"OHEM\" WHERE UPPER(\"{0}\") = UPPER('{1}')", ohemField , escapedValue );
			}

			qm.CommandText = command;

			using (CTRecordset rs = qm.Execute(string.Empty))
			{
				// Any matching row, even one, means the value is already taken.
				if (rs.RecordCount > 0)
				{
					return false;
				}

				return true;
			}
		}

		private void ValidateUniqueIDs(string formUID)
		{
			// The three checks run independently, so every duplicate field shows its own message.
			// SetBubbleEvent(false) stops the add or update in progress.
			if (false == IsPdcIDUnique("U_PDC_LOGIN", GetPDCFieldValue(formUID, "U_PDC_LOGIN")))
			{
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_EmployeePDCLoginMustBeUnique", BoMessageTime.bmt_Short, true);
				SetBubbleEvent(false);
			}

			if (false == IsPdcIDUnique("U_PDC_BARCODE", GetPDCFieldValue(formUID, "U_PDC_BARCODE")))
			{
				StatusBarTools.DisplayMessage("DORBEFEN_EmployeeBarcodeIDMustBeUnique", BoMessageTime.bmt_Short, true);
				SetBubbleEvent(false);
			}

			if (false == IsPdcIDUnique("U_PDC_RFID_UID", GetPDCFieldValue(formUID, "U_PDC_RFID_UID")))
			{
				StatusBarTools.DisplayMessage("DORBEFEN_EmployeeRFIDMustBeUnique", BoMessageTime.bmt_Short, true);
				SetBubbleEvent(false);
			}
		}
	}
}
