/*
 * Adds a dynamic delete-row entry to the right-click menu of the routing operation relations form.
 * The constructor registers the entry once. Before each right-click, the manager checks the entry
 * against the clicked item and builds the menu; after the click, it runs its follow-up step. Both
 * handlers ignore events from other form types.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UDO;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
	[EnableEvent("DORBEFEN_RtgOprRel")]
	internal class RoutingOperationRelationsContextMenuInitializator : ApplicationRightClickEvent
	{
		public RoutingOperationRelationsContextMenuInitializator()
		{
			_contextMenuManager = new ContextMenuManager(false);

			// The entry appears only when IsMatrixMenuAddEnabled returns true, and its menu id
			// comes from GetMatrixMenuDeleteRowUid.
			_contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_ADDMORROWS_Delete_Row_Menu_Item",
				ContextMenuType.String, ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled,
				GetMatrixMenuDeleteRowUid), 1);
		}

		private string GetMatrixMenuDeleteRowUid(Form form, PContextMenuInfo eventInfo)
		{
			// The id carries form and row, e.g. form F1 row 3 gives
			// DORBEFEN_RtgOprRel_Delete_Row|F1|3, so each form and row gets its own id.
			return $"DORBEFEN_RtgOprRel_Delete_Row|{eventInfo.FormUID}|{eventInfo.Row}";
		}

		private bool IsMatrixMenuAddEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
		{
			// True only when the right-click landed on the grid item.
			return eventInfo.ItemUID == Const.getItemUID(BusinessObjectInfo.RoutingOperationRelation.Elements.Grid.Ref.ItemInfo);
		}


		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			try
			{
				if (formTypeEx != Const.getFormID(BusinessObjectInfo.RoutingOperationRelation.Form.formTypeEx))
					return;
				Form form = eventInfo.CurrentForm;

				// Entries are checked for this click before the menu is finalized on the form.
				_contextMenuManager.BeforeRightClickEx(form, eventInfo);
				_contextMenuManager.FinalInitializeMenu(form);
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			try
			{
				if (formTypeEx != Const.getFormID(BusinessObjectInfo.RoutingOperationRelation.Form.formTypeEx))
					return;
				Form form = eventInfo.CurrentForm;

				_contextMenuManager.AfterRightClickEx(form);
			}
			catch (Exception ex)
			{
				throw;
			}
		}
	}
}
