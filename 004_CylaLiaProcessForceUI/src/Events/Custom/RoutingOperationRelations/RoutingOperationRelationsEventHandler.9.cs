/*
 * Handles item events for forms of type "DORBEFEN_RtgOprRel" and hands the work to a per-form
 * RoutingOperationRelationManager, which is stored in FormDataHolder under "RtgRelManager".
 * Choosing from the OprCode column fills the "CFL" data table with the manager's available
 * operations and opens a multi-select data selector instead of the default list. The selected
 * values go back to the manager, and the form is switched to update mode. Clicks on the "stOCbx"
 * checkbox are checked by the manager, and two instance flags carry state from the before-click
 * handler to the after-click handler. Buttons "1" and "2" go to the manager's Save and Cancel.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
	[EnableEvent("DORBEFEN_RtgOprRel")]
	public class RoutingOperationRelationsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// The as cast yields null when the stored resource is not a
		/// RoutingOperationRelationManager.
		/// </summary>
		internal RoutingOperationRelationManager GetManager(string FormUID)
		{
			return FormDataHolder.GetResource(FormUID, "RtgRelManager") as RoutingOperationRelationManager;
		}

		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
            // Only the operation-code column gets the custom selector, so other columns keep their
            // default choose-from-list behaviour.
            if(itemEvent.ColUID != "OprCode")
            {
                return;
            }

            RoutingOperationRelationManager mng = GetManager(FormUID);
			DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("CFL");
			// Rows from an earlier selection are cleared first, and i is the index of the row just
			// added, so the third operation is written to row 2.
			dt.Rows.Clear();
			int i = 0;
			foreach (CylaLia.ProcessForce.Scheduling.Task.IOperationTask opr in mng.GetAvailbleOperations())
			{
				// Each available operation must also implement IBaseOperationRelation, or this
				// cast throws InvalidCastException.
				CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation strOpr = (CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation)opr;
				dt.Rows.Add(1);
				dt.SetValue("U_OprCode", i, strOpr.U_OprCode);
				dt.SetValue("U_LineNum", i, strOpr.U_LineNum);
				dt.SetValue("Seq", i, strOpr.U_OprSequence);
				dt.SetValue("OprName", i, ProcessForce.API.Tools.ItemUtils.Technology.GetOperationName("", strOpr.U_OprCode));
				i += 1;
			}
			// Cancelling the bubble stops the default choose-from-list window, which the data
			// selector below replaces.
			SetBubbleEvent(false);
			DataSelectorForm.FormUid = itemEvent.FormUID;
			DataSelectorForm.DataTable = dt;
			DataSelectorForm.MultipleSelection = true;
			DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RelationSelector");
			// The four flags and captions match the four columns filled above, in the same order.
			DataSelectorForm.GridVisibles = new bool[] { true, true, true, true };
			DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_OprCode"), "LineNum", Translation.GetTranslatedMessage("DORBEFEN_Sequnce"), Translation.GetTranslatedMessage("DORBEFEN_OPRPName") };
			DataSelectorForm.OpenForm("Relations", itemEvent, true);
		}

		public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
		{
			RoutingOperationRelationManager mng = GetManager(FormUID);

			// An empty selection leaves the manager and the form mode unchanged.
			if (evargs.Values.Count > 0)
			{
				mng.ChoseFromListAfter(FormUID, evargs);
				ConnectionHolder.Application.Forms.Item(FormUID).Mode = BoFormMode.fm_UPDATE_MODE;
			}
		}
		public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "stOCbx" && !startingOperationCheckedGuard)
			{
				startingOperationCheckedGuard = true;
				// Before the click is applied, the checkbox still shows its old state, so the
				// wanted state is its negation. The guard keeps this handler from running again
				// while it is already running.
				startingOperationCheckBoxShouldBeChecked = !(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as CheckBox).Checked;
				if (!GetManager(FormUID).SetStartingOperation(startingOperationCheckBoxShouldBeChecked, itemEvent.CurrentForm))
				{
					// When the manager rejects the change, the click is cancelled and the guard is
					// cleared, so the next click is handled again.
					SetBubbleEvent(false);
					startingOperationCheckedGuard = false;
					return;
				}
				// An accepted change resets the "OQty" user data source to "0".
				itemEvent.CurrentForm.DataSources.UserDataSources.Item("OQty").ValueEx = "0";
				startingOperationCheckedGuard = false;
			}
		}
		private bool startingOperationCheckedGuard = false;
		private bool startingOperationCheckBoxShouldBeChecked = false;
		public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// After the click, the checkbox is forced back to checked when the before handler
			// wanted it checked. The guard is set around the assignment so the click handlers
			// ignore the programmatic change.
			if (itemEvent.ItemUID == "stOCbx" && startingOperationCheckBoxShouldBeChecked && !startingOperationCheckedGuard)
			{
				startingOperationCheckedGuard = true;
				(itemEvent.CurrentForm.Items.Item("stOCbx").Specific as CheckBox).Checked = true;
				startingOperationCheckedGuard = false;
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "2")
			{
				//Cancel
				GetManager(FormUID).Cancel();
			}
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "1")
			{
				//save
				if (GetManager(FormUID).Save(itemEvent.CurrentForm))
				{
					// When Save returns true, the default handling of the press is suppressed.
					SetBubbleEvent(false);
				}
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
            // Events are handled only when they come from this form type.
            return itemEvent.FormTypeEx == "DORBEFEN_RtgOprRel";
		}
	}
}
