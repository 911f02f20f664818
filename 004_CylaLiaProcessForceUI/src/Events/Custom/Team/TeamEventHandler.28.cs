/*
 * Handles item and menu events for forms of type DORBEFEN_Team, keeping a team document in step
 * with the form's chargehand fields and members matrix. Most handlers follow one round trip:
 * create an empty team document through UdoFactoryClass, fill it with LoadFromForm, change fields
 * such as the chargehand id or member employee ids, then write it back with LoadToForm.
 * Choose-from-list handling works in pairs: the Before handlers set conditions or pick which list
 * a column uses, and the After handlers read the chosen employee ids from SelectedObjects.
 * Resizing uses a FormResizeInfo built from the form's XML layout and a FormRestoreAdjustHelper,
 * both created in the constructor.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using ITeam = CylaLia.ProcessForce.API.Documents.Team.ITeam;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using Environment = System.Environment;
using Form = SAPbouiCOM.Form;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
	[EnableEvent("DORBEFEN_Team")]
	class TeamEventHandler : ApplicationItemEvent
	{
		public TeamEventHandler()
		{
			// Only validate events from these items trigger the load-and-write-back round trip in
			// OnValidateAfter.
			itemsToValidate = new List<string>();

			itemsToValidate.Add("teamCodBox");
			itemsToValidate.Add("chhFulBox");
			itemsToValidate.Add("teamMemMtx");

			InitializeFormResizeInfo();
			formRestoreAdjHelper = new FormRestoreAdjustHelper();
		}
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// A link pressed on a name column is redirected by clicking the linked cell of
				// empIdCol in the same row, so the link follows the employee id column.
				if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
				{
					Matrix currentMatrix = itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix;
					SAPbouiCOM.Column oColumn_employeeId = (currentMatrix).Columns.Item("empIdCol");
					oColumn_employeeId.Cells.Item(itemEvent.Row).Click(SAPbouiCOM.BoCellClickType.ct_Linked);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				Form form = itemEvent.CurrentForm;

				try
				{
					// The "Load" user data source counts matrix loads to block: a value of 2
					// blocks the next two loads, counting down to 0, and later loads pass. If the
					// data source is missing or its value is not numeric, the inner catch drops
					// the error and the load goes ahead.
					int flag = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
					if (flag > 0)
					{
						SetBubbleEvent(false);
						form.DataSources.UserDataSources.Item("Load").Value = (flag - 1).ToString();
					}
				}
				catch (Exception) { }
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				Form form = itemEvent.CurrentForm;
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
				{
					var team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctTeam) as ITeam;
					(team as UIUDOBean).LoadFromForm(form);

					// The list is narrowed by the current chargehand's last name, read from the
					// team's U_TeamChargehandId.
					form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
				}

			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				var form = itemEvent.CurrentForm;
				if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
				{
					var team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctTeam) as ITeam;
					(team as UIUDOBean).LoadFromForm(form);
					var matrix = form.Items.Item("teamMemMtx").Specific as Matrix;
					var oColumnName = matrix.Columns.Item("fstNamCol");
					var oColumnLastName = matrix.Columns.Item("lstNamCol");

					// With three members, a picker on row 3 switches both columns to the
					// multi-select lists so several employees can be chosen at once; any other row
					// uses the single-select lists.
					if (itemEvent.Row == team.Members.Count)
					{
						oColumnName.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
						oColumnLastName.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
					}
					else
					{
						oColumnName.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
						oColumnLastName.ChooseFromListUID = "CFL_MEM_LASTNAME";
					}
					// The alias is set in both branches so each list matches on the first or last
					// name column.
					oColumnName.ChooseFromListAlias = "firstName";
					oColumnLastName.ChooseFromListAlias = "lastName";
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
				{
					Form form = itemEvent.CurrentForm;
					var team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctTeam) as ITeam;
					(team as UIUDOBean).LoadFromForm(form);
					if (itemEvent.ItemUID == "chhFulBox")
					{
						// An emptied chargehand name box resets the chargehand id to 0 before the
						// team is written back to the form.
						if (string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText).Value))
						{
							team.U_TeamChargehandId = 0;
						}
					}

					(team as UIUDOBean).LoadToForm(form);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{

			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// While the helper flags this, resize events are ignored entirely.
				if (formRestoreAdjHelper.DisableEventAfterResize)
					return;

				Form form = itemEvent.CurrentForm;
				formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

				// Item layout is only recalculated for a visible form.
				if (form.Visible)
				{
					formresizer.Resize(ref form);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				var cflEvent = itemEvent.CFL_Event;
				var dataTable = cflEvent.SelectedObjects;
				if (dataTable != null)
				{
					if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
					{
						// Only the first selected row is used, since a team has a single
						// chargehand.
						int empId = Convert.ToInt32(dataTable.GetValue("empID", 0));
						Form form = itemEvent.CurrentForm;
						var team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctTeam) as ITeam;
						(team as UIUDOBean).LoadFromForm(form);
						team.U_TeamChargehandId = empId;
						(team as UIUDOBean).LoadToForm(form);
						// Conditions are cleared so the list is not left filtered;
						// OnChooseFromListBefore sets them again on the next open.
						form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);
						// Values set from code do not change the mode, so a form outside add mode
						// is put into update mode to allow saving.
						if (form.Mode != BoFormMode.fm_ADD_MODE)
						{
							form.Mode = BoFormMode.fm_UPDATE_MODE;
						}
					}
					else if ((cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME"
						|| cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI"))
					{
						Form form = itemEvent.CurrentForm;
						var team = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctTeam) as ITeam;
						(team as UIUDOBean).LoadFromForm(form);
						for (int i = 0; i < dataTable.Rows.Count; i++)
						{
							int empId = Convert.ToInt32(dataTable.GetValue("empID", i));
							if (i == 0)
							{
								team.Members.SetCurrentLine(cflEvent.Row - 1 + i);
							}
							else
							{
								team.Members.Add();
							}
							// Each written line also gets the team's own code.
							team.Members.U_TeamCode = team.U_TeamCode;
							team.Members.U_EmpId = empId;
						}

						(team as UIUDOBean).LoadToForm(form);
						if (form.Mode != BoFormMode.fm_ADD_MODE)
						{
							form.Mode = BoFormMode.fm_UPDATE_MODE;
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			try
			{
				Form form = menuEvent.CurrentForm;

				try
				{
					// Any change of form status clears the three chargehand name data sources;
					// errors, such as a missing data source, are dropped.
					form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = String.Empty;
					form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = String.Empty;
					form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = String.Empty;
				}
				catch (Exception) { }
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Only events from forms of type DORBEFEN_Team are handled here.
				return itemEvent.FormTypeEx == "DORBEFEN_Team";
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Filters on the chargehand's last name when the full name box has text and the last-name
		/// lookup succeeds; otherwise it returns a lastName not-null condition, so any employee
		/// with a last name is listed.
		/// </summary>
		private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
		{
			SAPbouiCOM.Conditions oConditions =
				new SAPbouiCOM.Conditions();
			var fullNameString = (form.Items.Item("chhFulBox").Specific as SAPbouiCOM.EditText)
				.Value;

			if (!string.IsNullOrEmpty(fullNameString))
			{
				var employeeLastName = GetEmployeeLastName(employeeId);
				if (!string.IsNullOrEmpty(employeeLastName))
				{
					var oCon = oConditions.Add();
					oCon.BracketOpenNum = 1;
					oCon.Alias = "lastName";
					oCon.Operation = BoConditionOperation.co_EQUAL;
					oCon.CondVal = employeeLastName;
					oCon.BracketCloseNum = 1;
					return oConditions;
				}
			}
			var oCon1 = oConditions.Add();
			oCon1.BracketOpenNum = 1;
			oCon1.Alias = "lastName";
			oCon1.Operation = BoConditionOperation.co_NOT_NULL;
			oCon1.BracketCloseNum = 1;

			return oConditions;
		}
		private string GetEmployeeFirstName(int employeeId)
		{
			try
			{
				// Any lookup error yields an empty string, which callers treat as no name.
				var employee = EmployeeTools.GetEmployeeData("", employeeId);
				return employee["firstName"];
			}
			catch
			{
				return "";
			}
		}

		private string GetEmployeeLastName(int employeeId)
		{
			try
			{
				var employee = EmployeeTools.GetEmployeeData("", employeeId);
				return employee["lastName"];
			}
			catch
			{
				return "";
			}
		}

		private string GetShiftCode(string shiftCode)
		{
			return SchedulingTools.GetShiftTableCode("", shiftCode);
		}

		public void InitializeFormResizeInfo()
		{
			try
			{
				// The resize layout is read from the form XML below the current working directory.
				formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
