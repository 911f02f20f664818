/*
 * Builds the right-click menu for forms of type "DORBEFEN_MORSEMRESH", offering copy, multiple
 * copy, split, delete and status-change entries for grid item "9". The constructor registers five
 * dynamic items with one ContextMenuManager, each paired with an enable check and a function that
 * builds the item's id from an action prefix, the form UID and the clicked row. On right-click
 * before, the manager runs its before step for the current form and then finalizes the menu, and
 * on right-click after it runs its after step. The status-change check also stores the allowed
 * target statuses, the selected rows and the parent form UID in FormDataHolder under the form's
 * UID.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.Placing.Model.UDO;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Database.Placing;
using CylaLia.ProcessForce.API.Managers;


namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    /// <summary>
    /// The form type here matches the string both right-click handlers test before doing anything.
    /// </summary>
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    class MORScheduleResultsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Built once in the constructor and reused for every right-click on this form type, so the
        /// item list is fixed for the lifetime of this object.
        /// </summary>
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public MORScheduleResultsContextMenuInitializer()
		{
			this._contextMenuManager = new ContextMenuManager(false);
					  
			 // The trailing integer is the item's position (0 to 4); copy, multiple copy and
			 // delete share IsMatrixMenuAddEnabled, so they are enabled for any click on grid "9".
			 this._contextMenuManager.Add(
				new ContextMenuItem(string.Empty,
				"DORBEFEN_ScheduleResults_Copy_Menu_Item",
				ContextMenuType.String,
				ContextMenuItemType.Dynamic,
				IsMatrixMenuAddEnabled, GetMatrixMenuCopyUid), 0 );
			this._contextMenuManager.Add(
				new ContextMenuItem(string.Empty,
				"DORBEFEN_ScheduleResults_Copy_Menu_Multiple_Items",
				ContextMenuType.String,
				ContextMenuItemType.Dynamic,
				IsMatrixMenuAddEnabled,GetMatrixMenuMultipleCopyUid),1);
			// Split uses its own check, which looks at the statuses of the selected rows.
			this._contextMenuManager.Add(
				new ContextMenuItem(string.Empty,
				"DORBEFEN_ScheduleResults_Split",
				ContextMenuType.String,
				ContextMenuItemType.Dynamic,
				IsSplitEnabled,GetMatrixMenuSplitUid),2);
			this._contextMenuManager.Add(
				new ContextMenuItem(string.Empty,
				"DORBEFEN_ScheduleResults_Delete_Menu_Item",
				ContextMenuType.String,
				ContextMenuItemType.Dynamic,
				IsMatrixMenuAddEnabled, GetMatrixMenuDeleteUid), 3);
			// Status change uses the check that also fills FormDataHolder with the data for the
			// follow-up step.
			this._contextMenuManager.Add(
				new ContextMenuItem(string.Empty,
				"DORBEFEN_ScheduleResults_ChangeStatus",
				ContextMenuType.String,
				ContextMenuItemType.Dynamic,
				IsStatusChangedEnabled, GetMatrixMenuStatusChangedUid), 4);
		}
				
		/// <summary>
		/// Ids are pipe-separated: prefix, form UID, row; for form "F1" and row 3 this gives
		/// "DORBEFEN_CopyRow|F1|3".
		/// </summary>
		private string GetMatrixMenuCopyUid(Form form, PContextMenuInfo eventInfo)
        {
            return "DORBEFEN_CopyRow|" + eventInfo.FormUID + "|" + eventInfo.Row.ToString();
        }
		private string GetMatrixMenuMultipleCopyUid(Form form, PContextMenuInfo eventInfo)
        {
            return "DORBEFEN_CopyMultipleRows|" + eventInfo.FormUID + "|" + eventInfo.Row.ToString();
        }
		 private string GetMatrixMenuSplitUid(Form form, PContextMenuInfo eventInfo)
        {
            return "DORBEFEN_Split|" + eventInfo.FormUID + "|" + eventInfo.Row.ToString();
        }
		 private string GetMatrixMenuDeleteUid(Form form, PContextMenuInfo eventInfo)
        {
            return "DORBEFEN_DeleteRow|" + eventInfo.FormUID + "|" + eventInfo.Row.ToString();
        }
		private string GetMatrixMenuStatusChangedUid(Form form, PContextMenuInfo eventInfo)
        {
            return "DORBEFEN_ChangeStatus|" + eventInfo.FormUID + "|" + eventInfo.Row.ToString();
        }
		/// <summary>
		/// Sets a flag for each status found among the selected grid rows, then picks the allowed
		/// target statuses from the exact combination of flags.
		/// </summary>
		private bool IsStatusChangedEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
		
			// Clicks outside grid "9" disable the item before any grid access.
			if(eventInfo.ItemUID != "9")
				return false;
		  	Grid grid = form.Items.Item("9").Specific as Grid;
			try {
				List<string> possibleStatusses = new List<String>();
				List<int> rows = new List<int>();
				bool hasPlaning = false;
				bool hasNot_Started = false;
				bool hasSched_Confirmed = false;
				bool hasReleased = false;
				bool hasStarted = false;
				bool hasClosed = false;
				
				// Rows are read in selection order, so the stored row list follows the order the
				// user selected them.
				for (int i = 0; i < grid.Rows.SelectedRows.Count; i++) 
				{
					int row = grid.Rows.SelectedRows.Item((int)(i), BoOrderType.ot_SelectionOrder);				
					// The switch compares exact, case-sensitive codes; any other value sets no
					// flag.
					string status = grid.DataTable.GetValue("Status",row);
					rows.Add(row);
					switch(status){
						case "RL":
							if(!hasReleased){
								hasReleased = true;
							}
							break;
						case "NS":
							if (!hasNot_Started){
								hasNot_Started = true;
							}
							break;
						case "SC":
							if (!hasSched_Confirmed){
								hasSched_Confirmed = true;
							}
							break;
						case "ST":
							if (!hasStarted){
								hasStarted = true;
							}
							break;
						case "FI":
							if (!hasPlaning){
								hasPlaning = true;
							}
							break;
						case "CL":
							if (!hasClosed){
								hasClosed = true;
							}
							break;
						default:
					break;

					}
				}

				
				// Each branch matches one exact combination of five flags, with hasClosed not
				// tested here. Only "NS" rows gives SC, RL, FI; "RL" plus "ST" rows gives only FI.
				// A combination not listed, such as "FI" with "NS", or an empty selection, leaves
				// the list empty.
				if (!hasReleased && !hasPlaning && !hasSched_Confirmed && !hasNot_Started && hasStarted)
					possibleStatusses.AddRange(new List<string>(new string[] { "FI", "CL" }));
				else if (hasReleased && !hasPlaning && !hasSched_Confirmed && !hasNot_Started && !hasStarted)
					possibleStatusses.AddRange(new List<string>(new string[] {"ST", "NS", "SC","FI"}));
				else if (!hasReleased && !hasPlaning && !hasSched_Confirmed && hasNot_Started && !hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] { "SC","RL","FI"}));
				    }
				else if (!hasReleased && !hasPlaning && hasSched_Confirmed && !hasNot_Started && !hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"NS","RL","FI"}));
				    }
				else if (!hasReleased && hasPlaning && !hasSched_Confirmed && !hasNot_Started && !hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] { "ST","CL"}));
				    }
				else if (hasReleased && !hasPlaning && !hasSched_Confirmed && !hasNot_Started && hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"FI" }));
				}
				else if (!hasReleased && !hasPlaning && !hasSched_Confirmed && hasNot_Started && hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"FI" })); 
				    }
				else if (!hasReleased && !hasPlaning && hasSched_Confirmed && !hasNot_Started && hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"FI" })); 
				    }
				else if (!hasReleased && hasPlaning && !hasSched_Confirmed && !hasNot_Started && hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"CL" })); 
				    }
				else if (hasReleased && !hasPlaning && !hasSched_Confirmed && hasNot_Started && !hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] { "SC","FI"})); 
				    }
				else if (hasReleased && !hasPlaning && hasSched_Confirmed && !hasNot_Started && !hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"NS","FI"})); 
				    }
				else if (hasReleased && hasPlaning && !hasSched_Confirmed && !hasNot_Started && !hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] { "ST"})); 
				    }
				else if (!hasReleased && !hasPlaning && hasSched_Confirmed && hasNot_Started && !hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"RL","FI"})); 
				    }
				else if (hasReleased && !hasPlaning && !hasSched_Confirmed && hasNot_Started && hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] { "FI"})); 
				    }
				else if (hasReleased && !hasPlaning && hasSched_Confirmed && !hasNot_Started && hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"FI"})); 
				    }
				else if (!hasReleased && !hasPlaning && hasSched_Confirmed && hasNot_Started && hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"FI"})); 
				}
				else if (hasReleased && !hasPlaning && hasSched_Confirmed && hasNot_Started && !hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] { "FI"})); 
				    }
				else if (hasReleased && !hasPlaning && hasSched_Confirmed && hasNot_Started && hasStarted){
					possibleStatusses.AddRange(new List<string>(new string[] {"FI"})); 
				}
				// Any "CL" row in the selection empties the list, whatever else was chosen.
				if (hasClosed)
					possibleStatusses.Clear();
				// Keyed by this form's UniqueID; the follow-up step must read these three
				// resources with the same key.
				FormDataHolder.SetResource(form.UniqueID, "possibleStatusesForOutput", possibleStatusses);
				FormDataHolder.SetResource(form.UniqueID, "rows", rows);
				FormDataHolder.SetResource(form.UniqueID, "parentUid", eventInfo.FormUID);
				// Returns true even when no target status was found, so the item stays enabled
				// with an empty list.
				return true;
                }
			catch {
				// Any exception, including a null grid when item "9" is not a Grid, disables the
				// item.
				return false;

			    }
		}
		/// <summary>
		/// Only checks which item was clicked; no row or status test is made.
		/// </summary>
		private bool IsMatrixMenuAddEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
		return eventInfo.ItemUID == "9";
        }

        /// <summary>
        /// Enabled only when every selected row has status NS, SC or RL, compared
        /// case-insensitively; an empty selection leaves it enabled.
        /// </summary>
        private bool IsSplitEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID != "9")
                return false;
            Grid grid = form.Items.Item("9").Specific as Grid;
            bool status_valid = true;
            try
            {
                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    int row = grid.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                    string status = grid.DataTable.GetValue("Status", row);
                    if (!(status.Equals("NS", StringComparison.InvariantCultureIgnoreCase) || status.Equals("SC", StringComparison.InvariantCultureIgnoreCase) || status.Equals("RL", StringComparison.InvariantCultureIgnoreCase)))
                        status_valid = false;

                }
                return status_valid;
            }
            catch
            {
                // On an exception the value reached so far is returned, so a failure before any
                // invalid row, such as a null grid, leaves split enabled.
                return status_valid;

            }
        }
        #region EventMethods
        /// <summary>
        /// Other form types are ignored; for this one the manager's before step runs before
        /// FinalInitializeMenu.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			//handle only your events
			if (formTypeEx == "DORBEFEN_MORSEMRESH")
			{
				var form = eventInfo.CurrentForm;
					this._contextMenuManager.BeforeRightClickEx(form, eventInfo);
					this._contextMenuManager.FinalInitializeMenu(form);
			}
		}

		/// <summary>
		/// Runs the manager's after step only for this form type.
		/// </summary>
		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			//handle only your events
			if (formTypeEx == "DORBEFEN_MORSEMRESH")
			{
				var form = eventInfo.CurrentForm;
				this._contextMenuManager.AfterRightClickEx(form);
			}
		}
			#endregion
	}
}
