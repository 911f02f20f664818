/*
 * Handles user interface events of the DORBEFEN_DownTime form: choose-from-list picks, link
 * buttons, matrix links, a resource selector dialog and form resizing. Most handlers follow the
 * same pattern. They create a fresh down-time document from the UDO factory, copy the form's
 * values into it with LoadFromForm, change some fields, and write it back with LoadToForm, so the
 * form holds the state between events. Picking a MOR runs in three steps: OnChooseFromListBefore
 * limits the list to matching documents, OnChooseFromListAfter opens the resource selector, and
 * OnDataSelectionAfter copies the chosen line into the form.
 */
using CylaLia.ProcessForce.API.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.PostProcess;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Tools;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
	using DownTimeDocument = global::CylaLia.ProcessForce.API.Documents.DownTime.DownTime;

	[EnableEvent("DORBEFEN_DownTime")]
	public partial class DownTimeEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		/// <summary>
		/// Builds the resize layout and the restore helper once per handler instance;
		/// OnFormResizeAfter uses both without null checks.
		/// </summary>
		public DownTimeEventHandler()
		{
			this.InitializeFormResizeInfo();
			this.formRestoreAdjHelper = new global::CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
		}

		public void InitializeFormResizeInfo()
		{
			// The layout used to reposition items on resize is read from the form's XML definition
			// at this relative path.
			this.formresizer = new FormResizeInfo("UI\\Forms\\Custom\\DownTime\\DORBEFEN_DownTimeForm.xml");
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
			// With nothing chosen, the handler returns before freezing, so the form and its mode
			// stay unchanged.
			if (CFL_Event.SelectedObjects == null)
			{
				return;
			}
			// Freezing stops redraws while several fields are written; the finally block unfreezes
			// even if a step throws.
			itemEvent.CurrentForm.Freeze(true);
			try
			{
				string chooseFromListUID;
				IDownTime downTime;
				switch (chooseFromListUID = CFL_Event.ChooseFromListUID)
				{
				case "Rsc":
				case "Rsc1":
				{
					downTime = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime);
					(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					downTime.U_RscCode = CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
					// The resource name is copied only when the event's FormMode is nonzero;
					// otherwise only the resource code is written.
					if (CFL_Event.FormMode != 0)
					{
						(downTime as DownTimeDocument).ResourceName = CFL_Event.SelectedObjects.GetValue("U_RscName", 0);
					}
					(downTime as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
					break;
				}
				case "DORBEFEN_Reason":
				case "DORBEFEN_Reason.1":
				{
					downTime = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime);
					(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					downTime.Reasons.SetCurrentLine(itemEvent.Row - 1);
					for (int i = 0; i < CFL_Event.SelectedObjects.Rows.Count; i++)
					{
						downTime.Reasons.U_ReasonCode = CFL_Event.SelectedObjects.GetValue("Code", i);
						(downTime.Reasons as DownTimeLines).ReasonName = CFL_Event.SelectedObjects.GetValue("Name", i);
						downTime.Reasons.Add();
					}
					(downTime as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
					break;
				}
				case "EMPL":
				{
					downTime = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime);
					(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					// First and last name are joined with one space for display, so "Ann" and
					// "Lee" become "Ann Lee".
					downTime.U_TechnicID = CFL_Event.SelectedObjects.GetValue("empID", 0);
					(downTime as DownTimeDocument).TechnicalNAmew = string.Format("{0} {1}", CFL_Event.SelectedObjects.GetValue("firstName", 0), CFL_Event.SelectedObjects.GetValue("lastName", 0));
					(downTime as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
					break;
				}
				case "CB":
				{
					downTime = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime);
					(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					// Same pattern as EMPL, but the employee is stored as the one who closed the
					// down time.
					downTime.U_ClosedBy = CFL_Event.SelectedObjects.GetValue("empID", 0);
					(downTime as DownTimeDocument).Createbyname = string.Format("{0} {1}", CFL_Event.SelectedObjects.GetValue("firstName", 0), CFL_Event.SelectedObjects.GetValue("lastName", 0));
					(downTime as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
					break;
				}
				case "RI":
				{
					downTime = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime);
					(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					// Same pattern again, storing the employee as the reporter.
					downTime.U_ReporterID = CFL_Event.SelectedObjects.GetValue("empID", 0);
					(downTime as DownTimeDocument).ReporeterName = string.Format("{0} {1}", CFL_Event.SelectedObjects.GetValue("firstName", 0), CFL_Event.SelectedObjects.GetValue("lastName", 0));
					(downTime as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
					break;
				}
				case "MOR":
					downTime = (Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime);
					(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
					// A picked MOR is not written directly; its DocEntry and the form's resource
					// code feed the selector, whose result arrives in OnDataSelectionAfter.
					OpenResourceSelector(itemEvent.FormUID, CFL_Event.SelectedObjects.GetValue("DocEntry", 0), downTime.U_RscCode);
					break;
				}
			}
			finally
			{
				// An OK-mode form is switched to update mode after any pick, including list UIDs
				// no case handles, so the changed values can be saved; other modes are kept.
				if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
				{
					itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
				}
				itemEvent.CurrentForm.Freeze(false);
			}
		}

		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			// porDNmBox can be typed in only while the form is in find mode.
			Item item = menuEvent.CurrentForm.Items.Item("porDNmBox");
			if (menuEvent.CurrentForm.Mode == BoFormMode.fm_FIND_MODE)
			{
				item.Enabled = true;
			}
			else
			{
				item.Enabled = false;
			}
		}

		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// Only the MOR list gets conditions here; other lists open as defined.
			if (itemEvent.CFL_Event.ChooseFromListUID == "MOR")
			{
				IDownTime downTime = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				if (string.IsNullOrEmpty(downTime.U_RscCode))
				{
					ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DownTimeResourceCodeRequired"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
					// Cancelling the bubble keeps the list from opening until a resource code is
					// on the form.
					SetBubbleEvent(false);
				}
				else
				{
					// Conditions are rebuilt on every opening, so they follow the resource code
					// currently on the form.
					itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).SetConditions(SelectMorConditions(downTime.U_RscCode));
				}
			}
		}

		/// <summary>
		/// Each link button opens the related form for the value now on the form and cancels the
		/// default link action through SetBubbleEvent(false).
		/// </summary>
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "lnkrscc")
			{
				IDownTime downTime = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", downTime.U_RscCode), ObjectTypes.DORBEFEN_ODPRD, false);
				SetBubbleEvent(false);
			}
			if (itemEvent.ItemUID == "lnkTransId")
			{
				IDownTime downTime2 = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime2 as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				// U_MorDE holds the DocEntry of the linked MOR, as set in OnDataSelectionAfter.
				FormOpener.OpenDocumentForm("DORBEFEN_6", downTime2.U_MorDE.ToString(), ObjectTypes.DORBEFEN_OMOR);
				SetBubbleEvent(false);
			}
			if (itemEvent.ItemUID == "lnkopr")
			{
				IDownTime downTime3 = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime3 as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				FormOpener.OpenMasterDataForm("DORBEFEN_14", ItemUtils.Technology.GetOperationCode("", downTime3.U_OprCode), ObjectTypes.DORBEFEN_ORTG, false);
				SetBubbleEvent(false);
			}
			if (itemEvent.ItemUID == "lnkempl")
			{
				IDownTime downTime4 = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime4 as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				// Employee links open the standard Employees form by the stored employee ID.
				ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_EmployeesInfo, "", downTime4.U_TechnicID.ToString());
				SetBubbleEvent(false);
			}
			if (itemEvent.ItemUID == "lnkcb")
			{
				IDownTime downTime5 = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime5 as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_EmployeesInfo, "", downTime5.U_ClosedBy.ToString());
				SetBubbleEvent(false);
			}
			if (itemEvent.ItemUID == "lnkri")
			{
				IDownTime downTime6 = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime6 as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_EmployeesInfo, "", downTime6.U_ReporterID.ToString());
				SetBubbleEvent(false);
			}
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "Reasons" && itemEvent.ColUID == "rccol")
			{
				IDownTime downTime = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
				// The clicked row is turned into its 0-based line, so the link opens that row's
				// reason code.
				downTime.Reasons.SetCurrentLine(itemEvent.Row - 1);
				FormOpener.OpenMasterDataForm("DORBEFEN_DTReason", downTime.Reasons.U_ReasonCode, ObjectTypes.DORBEFEN_ODTReason, false);
				SetBubbleEvent(false);
			}
		}

		/// <summary>
		/// Finds, with one query over the MOR header and its MOR16 lines, the MOR documents in
		/// status ST or RL that have a line for the given resource, and turns them into list
		/// conditions.
		/// </summary>
		private Conditions SelectMorConditions(string RscCode)
		{
			List<int> list = new List<int>();
			QueryManager queryManager = new QueryManager();
			// DISTINCT keeps a document that has the resource on several lines from appearing once
			// per line.
			queryManager.CommandText = "select distinct t0.\"DocEntry\" from \"@DORBEFEN_OMOR\" t0 inner join \"@DORBEFEN_MOR16\" t1 on t0.\"DocEntry\"=t1.\"DocEntry\"\r\nwhere\r\nt0.\"U_Status\" in('ST','RL') and t1.\"U_RscCode\"=@param";
			// The resource code is passed as a query parameter, not written into the command text.
			queryManager.AddParameter("param", RscCode);
			using (CTRecordset cTRecordset = queryManager.Execute(""))
			{
				for (int i = 0; i < cTRecordset.RecordCount; i++)
				{
					// Column 0 is the DocEntry, the only column in the select list.
					list.Add(cTRecordset.Fields.Item(0).Value);
					cTRecordset.MoveNext();
				}
			}
			// With no match the opening event is cancelled, and a new Conditions object created
			// through COM activation is returned so SetConditions still receives a value.
			if (list.Count == 0)
			{
				SetBubbleEvent(false);
				return (Conditions)global::System.Activator.CreateInstance(global::System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new global::System.Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
			}
			// Each DocEntry becomes an OR-ed condition on DocEntry, so entries 12 and 15 allow
			// DocEntry = 12 or DocEntry = 15.
			return ChooseFromListConditionTools.AddOrConditions(list.Select((int o) => o.ToString()).ToArray(), "DocEntry");
		}

		/// <summary>
		/// The Load user data source works as a countdown of matrix loads to skip: while it parses
		/// to a positive number, the load is cancelled and the value drops by one, so 2 suppresses
		/// the next two loads.
		/// </summary>
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form dataRef = itemEvent.CurrentForm;
			try
			{
				int result = 0;
				// A non-numeric value or zero lets the load run normally; any exception is
				// swallowed and the load also proceeds.
				if (int.TryParse(dataRef.DataSources.UserDataSources.Item("Load").Value, out result) && result > 0)
				{
					SetBubbleEvent(false);
					dataRef.DataSources.UserDataSources.Item("Load").Value = (result - 1).ToString();
				}
			}
			catch
			{
			}
		}

		public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
		{
			// Only results from the selector opened by OpenResourceSelector are handled. Only the
			// first selected row is used, since that selector allows a single selection.
			if (evargs.Type == "DORBEFEN_SelectResource" && evargs.Values.Count > 0)
			{
				// The form is looked up by UID because this callback gets no item event that
				// carries it.
				Form dataRef = ConnectionHolder.Application.Forms.Item(FormUID);
				IDownTime downTime = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ODownTime) as IDownTime;
				(downTime as UIUDOBean).LoadFromForm(dataRef);
				IDownTime downTime2 = downTime;
				// Each selected value maps column names to cells; DocEntry, DocNum, U_LineNum and
				// U_OprCode are columns of the selector's data table.
				downTime2.U_MorDE = Convert.ToInt32(evargs.Values.First().Value["DocEntry"]);
				IDownTime downTime3 = downTime;
				downTime3.U_MorDN = Convert.ToInt32(evargs.Values.First().Value["DocNum"]);
				IDownTime downTime4 = downTime;
				downTime4.U_RscLine = Convert.ToInt32(evargs.Values.First().Value["U_LineNum"]);
				IDownTime downTime5 = downTime;
				// After the operation code, the display field MorDe is filled with the document
				// number, not the DocEntry.
				downTime5.U_OprCode = evargs.Values.First().Value["U_OprCode"].ToString();
				(downTime as DownTimeDocument).MorDe = downTime.U_MorDN.ToString();
				(downTime as UIUDOBean).LoadToForm(dataRef);
			}
		}

		/// <summary>
		/// Sets the shared DataSelectorForm settings and opens it for the given form. The choice is
		/// reported back under type DORBEFEN_SelectResource, the type OnDataSelectionAfter filters
		/// on.
		/// </summary>
		private void OpenResourceSelector(string UID, int docentry, string resourceCode)
		{
			DataSelectorForm.FormUid = UID;
			// ResourceQuery is filled with the MOR DocEntry and the resource code. Single quotes
			// in the code are doubled, so A'1 becomes A''1, and a null code becomes an empty
			// string.
			DataSelectorForm.DataTable = string.Format(ResourceQuery, docentry, (resourceCode ?? string.Empty).Replace("'", "''"));
			DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_DTRSC_Title");
			DataSelectorForm.InfoMessage = string.Empty;
			DataSelectorForm.GridCaptions = new string[7]
			{
				"U_LineNum",
				Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprCode"),
				Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprName"),
				Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_RscCode"),
				Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_RscName"),
				"DocEntry",
				"DocNum"
			};
			// Entries line up with GridCaptions by index: line number, DocEntry and DocNum are
			// hidden but still read by OnDataSelectionAfter.
			DataSelectorForm.GridVisibles = new bool[7]
			{
				false,
				true,
				true,
				true,
				true,
				false,
				false
			};
			// The user must confirm even a single result and can pick only one row.
			DataSelectorForm.AutoCallWhenOneResult = false;
			DataSelectorForm.MultipleSelection = false;
			DataSelectorForm.OpenForm(UID, "DORBEFEN_DownTime", "DORBEFEN_SelectResource", true, "", 0);
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// While the helper's DisableEventAfterResize flag is set, the resize is ignored
			// entirely.
			if (!this.formRestoreAdjHelper.DisableEventAfterResize)
			{
				Form item = itemEvent.CurrentForm;
				this.formRestoreAdjHelper.OnFormResize(item, ref itemEvent);
				// Items are repositioned only on visible forms; the restore helper runs either
				// way.
				if (item.Visible)
				{
					this.formresizer.Resize(ref item);
				}
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// This handler serves only forms of type DORBEFEN_DownTime.
			bool result = itemEvent.FormTypeEx == "DORBEFEN_DownTime";
			return result;
		}
	}
}
