/*
 * Adds two dynamic right-click menu items, one to add a row and one to delete a row, to forms of
 * type DORBEFEN_ADDMORROWS, and hands both right-click phases to one context menu manager. Both
 * items use the same check, which is true only when the clicked item UID is "AddRowGrd". Each
 * item's menu UID carries the clicked row.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Datastore;
using CylaLia.ProcessForce.Integration;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
	[EnableEvent("DORBEFEN_ADDMORROWS")]
	class AddRowsContextMenuInitializer : ApplicationRightClickEvent
	{
		public AddRowsContextMenuInitializer()
		{
			// Built once per instance and used by both right-click handlers.
			_contextMenuManager = new ContextMenuManager(false);

			_contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_ADDMORROWS_Add_Row_Menu_Item", ContextMenuType.String,
				ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled, GetMatrixMenuAddRowUid), 0);
			// Uses the add item's check, so delete is offered on exactly the same clicks as add.
			_contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_ADDMORROWS_Delete_Row_Menu_Item", ContextMenuType.String,
				ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled, GetMatrixMenuDeleteRowUid), 1);
		}
		string GetMatrixMenuAddRowUid(Form form, PContextMenuInfo eventInfo)
		{
			// The menu UID packs the action, the form UID and the clicked row, split by '|', so a
			// handler can recover both; for example, row 3 gives "DORBEFEN_ADDMORROWS_Add_Row|<form
			// UID>|3".
			return $"DORBEFEN_ADDMORROWS_Add_Row|{eventInfo.FormUID}|{eventInfo.Row.ToString()}";
		}

		string GetMatrixMenuDeleteRowUid(Form form, PContextMenuInfo eventInfo)
		{
			// Same packing as the add UID; only the action prefix differs.
			return $"DORBEFEN_ADDMORROWS_Delete_Row|{eventInfo.FormUID}|{eventInfo.Row.ToString()}";
		}

		private bool IsMatrixMenuAddEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
		{
			return eventInfo.ItemUID == "AddRowGrd";
		}

		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			// Right-clicks on any other form type return without touching the menu.
			if (formTypeEx != "DORBEFEN_ADDMORROWS") return;
			Form form = eventInfo.CurrentForm;

			// No bean is passed here, so the check receives null for udo.
			_contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
			_contextMenuManager.FinalInitializeMenu(form);
		}

		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			if (formTypeEx != "DORBEFEN_ADDMORROWS") return;

			var form = eventInfo.CurrentForm;
			_contextMenuManager.AfterRightClickEx(form);
		}
	}
}
