/*
 * Handles SAP Business One UI events for the "DORBEFEN_Team" form, which edits a team, its
 * chargehand and its member matrix. Most handlers rebuild an ITeam document from the form with
 * LoadFromForm, change it and write it back with LoadToForm, so the form itself carries the state
 * between events. Picker clicks choose which choose-from-list a name column uses, and
 * choose-from-list results then fill the chargehand id or the member lines. Resize events go
 * through the restore helper first and then through the resizer built in the constructor.
 */
using System;
using System.Collections.Generic;
using IEventBusiness = CylaLia.Core.UI.Events.IEventBusiness;
using SBOUI = SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DataBinding;
using System.Data;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.Messaging;
using CylaLia.ProcessForce.API.Core;
using System.Windows;
using System.Windows.Interop;
using CylaLia.ProcessForce.API.BaseForms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.HelperClasses;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Database.DbConnectionControl;
using CylaLia.ProcessForce.UI.Events.Custom.ActivityGroup;
using CylaLia.ProcessForce.API.Tools;
using dtFiles = CylaLia.Core.UI.Events.Attributes.DataTableFiles;
using CylaLia.ProcessForce.Database.TableList;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Documents.Team.Members;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
	[EnableEvent("DORBEFEN_Team")]
	internal class TeamEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		public TeamEventHandler()
		{
			// Only changes to these items make OnValidateAfter reload the team and write it back
			// to the form.
			itemsToValidate = new List<string>();
			itemsToValidate.Add("teamCodBox");
			itemsToValidate.Add("chhFulBox");
			itemsToValidate.Add("teamMemMtx");
			// Must run before any resize event, because OnFormResizeAfter calls the formresizer
			// created here.
			InitializeFormResizeInfo();
			formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// A link press on a name column becomes a linked click on the employee id cell in
				// the same row, so both columns open the same linked record.
				if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
				{
					SBOUI.Cell empIdCell = ((SBOUI.Matrix)itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific).Columns.Item("empIdCol").Cells.Item(itemEvent.Row);

					empIdCell.Click(SBOUI.BoCellClickType.ct_Linked, 0);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				SBOUI.Form uiForm = itemEvent.CurrentForm;
				try
				{
					// The "Load" user data source counts matrix loads still to be suppressed: each
					// blocked load cancels bubbling and lowers the count, so a value of 2 blocks
					// the next two loads. If the source is missing or its value is not a number,
					// the exception is swallowed and the load goes ahead.
					int blockLoad = Convert.ToInt32(uiForm.DataSources.UserDataSources.Item("Load").Value);
					if (blockLoad > 0)
					{
						SetBubbleEvent(false);
						uiForm.DataSources.UserDataSources.Item("Load").Value = (blockLoad - 1).ToString();
					}
				}
				catch (Exception)
				{
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				SBOUI.Form uiForm = itemEvent.CurrentForm;
				// Before the chargehand list opens, its conditions are narrowed using the
				// chargehand id currently stored on the form.
				if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
				{

					ITeam team = (ITeam)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM);
					((UIUDOBean)team).LoadFromForm(uiForm);

					uiForm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(uiForm, team.U_TeamChargehandId));
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				SBOUI.Form uiForm = itemEvent.CurrentForm;

				if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
				{
					ITeam team = (ITeam)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM);
					((UIUDOBean)team).LoadFromForm(uiForm);

					SBOUI.Matrix tm = uiForm.Items.Item("teamMemMtx").Specific as SBOUI.Matrix;
					SBOUI.Column pickerForenameCol = tm.Columns.Item("fstNamCol");
					SBOUI.Column pickerSurnameCol = tm.Columns.Item("lstNamCol");

					// When the clicked row equals the member count, the multi-select lists are
					// attached so that several employees can be picked at once. For example, with
					// 3 members, row 3 gets the multi lists and rows 1 and 2 get the single ones.
					if (itemEvent.Row == team.Members.Count)
					{
						pickerForenameCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
						pickerSurnameCol.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
					}
					else
					{
						pickerForenameCol.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
						pickerSurnameCol.ChooseFromListUID = "CFL_MEM_LASTNAME";
					}

					// The aliases make each column's selection match on the name field of the
					// chosen list.
					pickerForenameCol.ChooseFromListAlias = "firstName";
					pickerSurnameCol.ChooseFromListAlias = "lastName";
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Nothing happens unless the item's value changed and the item is one of the three
				// tracked items.
				if (itemEvent.ItemChanged)
					if (itemsToValidate.Contains(itemEvent.ItemUID))
					{
						SBOUI.Form uiForm = itemEvent.CurrentForm;

						ITeam team = (ITeam)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM);
						((UIUDOBean)team).LoadFromForm(uiForm);

						// An emptied chargehand name box resets the id to 0, so the write-back
						// does not restore the old chargehand.
						if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty(((SBOUI.EditText)uiForm.Items.Item("chhFulBox").Specific).Value))
						{
							team.U_TeamChargehandId = 0;
						}

						((UIUDOBean)team).LoadToForm(uiForm);

					}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// The helper can suppress the resize pass that follows its own restore
				// adjustments.
				if (formRestoreAdjHelper.DisableEventAfterResize)
				{
					return;
				}

				SBOUI.Form uiForm = itemEvent.CurrentForm;

				formRestoreAdjHelper.OnFormResize(uiForm, ref itemEvent);

				// The resize layout is applied only while the form is visible.
				if (uiForm.Visible) formresizer.Resize(ref uiForm);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				SBOUI.ChooseFromListEvent cfl = itemEvent.CFL_Event;
				SBOUI.DataTable dataTable = cfl.SelectedObjects;
				// A null selection table leaves the form unchanged.
				if (dataTable != null)
				{
					if (cfl.ChooseFromListUID == "CFL_CHH_FULLNAME")
					{
						// Only the first selected row is used for the chargehand.
						int chhId = Convert.ToInt32(dataTable.GetValue("empID", 0));

						SBOUI.Form uiForm = itemEvent.CurrentForm;

						ITeam team = (ITeam)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM);
						((UIUDOBean)team).LoadFromForm(uiForm);

						team.U_TeamChargehandId = chhId;

						((UIUDOBean)team).LoadToForm(uiForm);

						// Clearing the conditions leaves the list unfiltered until
						// OnChooseFromListBefore sets them again.
						uiForm.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

						// Outside add mode, the form is switched to update mode so the change can
						// be saved.
						if (uiForm.Mode != SBOUI.BoFormMode.fm_ADD_MODE)
							uiForm.Mode = SBOUI.BoFormMode.fm_UPDATE_MODE;
					}

					if (cfl.ChooseFromListUID == "CFL_MEM_FIRSTNAME" || cfl.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
							cfl.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" || cfl.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
					{
						SBOUI.Form uiForm = itemEvent.CurrentForm;
						ITeam team = (ITeam)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TEAM);
						((UIUDOBean)team).LoadFromForm(uiForm);

						for (int i = 0; i < dataTable.Rows.Count; i++)
						{
							int employeeId = Convert.ToInt32(dataTable.GetValue("empID", i));

							// The first pick overwrites the member line for the clicked row, and
							// every later pick appends a new line. For example, clicking row 3 and
							// choosing two employees sets line index 2 and adds one line after it.
							if (i == 0)
								team.Members.SetCurrentLine(cfl.Row - 1 + i);
							else
								team.Members.Add();
							// Each line written this way gets the team's own code.
							team.Members.U_TeamCode = team.U_TeamCode;
							team.Members.U_EmpId = employeeId;
						}

						((UIUDOBean)team).LoadToForm(uiForm);
						if (uiForm.Mode != SBOUI.BoFormMode.fm_ADD_MODE)
							uiForm.Mode = SBOUI.BoFormMode.fm_UPDATE_MODE;
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			try
			{
				SBOUI.Form uiForm = menuEvent.CurrentForm;

				try
				{
					// The chargehand name sources are cleared on every status change, and a
					// missing source is ignored.
					uiForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
					uiForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
					uiForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
				}
				catch (Exception)
				{
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Only events whose form type is "DORBEFEN_Team" are accepted.
				return itemEvent.FormTypeEx == "DORBEFEN_Team";
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// If the chargehand box has text and the stored chargehand's last name resolves, the list
		/// is filtered to that exact lastName. Otherwise the filter only requires lastName to be
		/// not null. For example, an empty box, or a lookup that returns "", gives the not-null
		/// filter.
		/// </summary>
		private SBOUI.Conditions CreateConditionsForChargehandFullName(SBOUI.Form form, int employeeId)
		{
			//Create new conditions.
			SBOUI.Conditions newCons = new SBOUI.Conditions();

			//Adding new condition.
			if (!string.IsNullOrEmpty(((SBOUI.EditText)form.Items.Item("chhFulBox").Specific).Value))
			{
				string lastName = GetEmployeeLastName(employeeId);

				if (!string.IsNullOrEmpty(lastName))
				{
					SBOUI.Condition cond = newCons.Add();
					cond.BracketOpenNum = 1;
					cond.Alias = "lastName";
					cond.Operation = SBOUI.BoConditionOperation.co_EQUAL;
					cond.CondVal = lastName;
					cond.BracketCloseNum = 1;

					return newCons;
				}
			}

			SBOUI.Condition notNullCond = newCons.Add();
			notNullCond.BracketOpenNum = 1;
			notNullCond.Alias = "lastName";
			notNullCond.Operation = SBOUI.BoConditionOperation.co_NOT_NULL;
			notNullCond.BracketCloseNum = 1;

			return newCons;
		}

		private string GetEmployeeFirstName(int employeeId)
		{
			try
			{
				// Any error in the lookup returns an empty string instead of throwing.
				return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["firstName"];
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
				// The empty string returned on an error makes
				// CreateConditionsForChargehandFullName fall back to the not-null filter.
				return EmployeeTools.GetEmployeeData(string.Empty, employeeId)["lastName"];
			}
			catch
			{
				return "";
			}
		}

		private string GetShiftCode(string shiftCode)
		{
			// Passes the code straight to SchedulingTools with an empty first argument.
			return SchedulingTools.GetShiftTableCode(string.Empty, shiftCode);
		}

		public void InitializeFormResizeInfo()
		{
			try
			{
				// The layout file path is built from the process's current working directory, so
				// the form XML must sit beneath it.
				formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
