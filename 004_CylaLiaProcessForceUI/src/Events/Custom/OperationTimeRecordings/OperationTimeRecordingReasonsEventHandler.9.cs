/*
 * Handles item events for forms of type "DORBEFEN_ReasTimeRec", whose grid "EmplTmeRec" shows the
 * "Reasons" data table with a reason type, code and name on each row. Changing a row's type clears
 * its code and name. Before a choose-from-list opens, the code column is pointed at the list that
 * matches the row's type, and after a pick the chosen Code and Name are written back to the row.
 * Grid edits and saving go through a model stored in FormDataHolder under the form's UniqueID and
 * the key "Model". Link presses open the matching master data form and stop the event from
 * bubbling.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
	[EnableEvent("DORBEFEN_ReasTimeRec")]
	class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
	{
		public OperationTimeRecordingReasonsEventHandler()
		{
			// The resize layout is read from the form XML when the handler is constructed; any
			// failure is rethrown, so construction fails with it.
			InitializeFormResizeInfo();
		}

		public void InitializeFormResizeInfo()
		{
			try
			{
				formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				SAPbouiCOM.Form frm = itemEvent.CurrentForm;

				// A hidden form is skipped, so its layout is left unchanged.
				if (frm.Visible)
				{
					formresizer.Resize(ref frm);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
				{
					ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
				{
					var frm = itemEvent.CurrentForm;
					var grd = (frm.Items.Item("EmplTmeRec").Specific as Grid);
					// The event gives a grid row, and GetDataTableRowIndex maps it to the matching
					// row of the data table that the grid shows.
					var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
					DataTable dt = frm.DataSources.DataTables.Item("Reasons");
					// The code and name are cleared because a code chosen for the previous type
					// would not belong to the new type's list.
					dt.SetValue("U_ReasonCode", ROW, "");
					dt.SetValue("ReasonName", ROW, "");
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
				{
					// Nothing is written when the list returns no selection.
					if (itemEvent.CFL_Event.SelectedObjects == null)
						return;
					var frm = itemEvent.CurrentForm;
					var grd = (frm.Items.Item("EmplTmeRec").Specific as Grid);
					var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
					DataTable dt = frm.DataSources.DataTables.Item("Reasons");
					// Only the first selected entry, at index 0, is copied into the row.
					dt.SetValue("U_ReasonCode", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
					dt.SetValue("ReasonName", ROW, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "lnkResCode")
				{
					var frm = itemEvent.CurrentForm;
					// The resource code is built from the trimmed "ResCode" user data source
					// value, passed with an empty first argument.
					var resourceCode = ItemUtils.Technology.GetResourceCode("", frm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
					FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCode, ObjectTypes.Resource, false);
					// for not opened link problem (- it opened Form two times - one active after click - one inactive)
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
				{
					SAPbouiCOM.Form frm = itemEvent.CurrentForm;
					SAPbouiCOM.Grid grd = (SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific;
					SAPbouiCOM.GridColumn col = grd.Columns.Item("U_ReasonCode");
					var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
					DataTable dt = frm.DataSources.DataTables.Item("Reasons");
					var reasonType = (dt.GetValue("U_ReasonType", ROW) as string).Trim();
					var reasonCode = (dt.GetValue("U_ReasonCode", ROW) as string).Trim();

					// A type of "SC" opens the SC reason form. Any other value, including an empty
					// one, opens the downtime reason form.
					FormOpener.OpenMasterDataForm(reasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason",
						reasonCode, reasonType == "SC" ? ObjectTypes.SCReason : ObjectTypes.ResourceDowntimeReason, false);
					// for not opened link problem (- it opened Form two times - one active after click - one inactive)
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
				{
					SAPbouiCOM.Form frm = itemEvent.CurrentForm;
					SAPbouiCOM.Grid grd = (SAPbouiCOM.Grid)frm.Items.Item("EmplTmeRec").Specific;
					SAPbouiCOM.GridColumn col = grd.Columns.Item("U_ReasonCode");
					var ROW = grd.GetDataTableRowIndex(itemEvent.Row);
					DataTable dt = frm.DataSources.DataTables.Item("Reasons");
					var reasonType = (dt.GetValue("U_ReasonType", ROW) as string).Trim();

					// An empty type defaults to "SC" and is written into the row, so the row and
					// the list that opens agree.
					if (string.IsNullOrEmpty(reasonType))
					{
						dt.SetValue("U_ReasonType", ROW, "SC");
						reasonType = "SC";
					}

					// "SC" selects the list "SCReasonCode" and every other type selects
					// "DTReasonCode". The alias "Code" matches the "Code" field that
					// OnChooseFromListAfter reads back.
					if (reasonType == "SC")
					{
						(col as EditTextColumn).ChooseFromListUID = "SCReasonCode";
					}
					else
					{
						(col as EditTextColumn).ChooseFromListUID = "DTReasonCode";
					}
					(col as EditTextColumn).ChooseFromListAlias = "Code";

				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if(itemEvent.ItemUID == "btnSave")
				{
					((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
				}
				// The two checks are independent: "btnSave" saves the model and item "2" closes
				// the form.
				if (itemEvent.ItemUID == "2")
				{
					itemEvent.CurrentForm.Close();
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// Reads the grid into the model and writes it back while the form is frozen. The finally
		/// block unfreezes the form even if loading throws.
		/// </summary>
		private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
		{
			OperationTimeRecReasonModel m = FormDataHolder.GetResource(frm.UniqueID, "Model");
			try
			{
				frm.Freeze(true);
				m.LoadFromForm();
				m.LoadToForm();
			}
			finally
			{
				frm.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Only events from this form type are routed to this handler.
				return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
			}
			catch (Exception ex)
			{
				throw;
			}
		}
	}
}
