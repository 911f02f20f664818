/*
 * Before the right-click menu opens on a DORBEFEN_BTPert form, removes the "whtThsCtx" entry from
 * the submenus of application menu "1280", so that entry is not offered there; other form types
 * and the after-click phase do nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
	[EnableEvent("DORBEFEN_BTPert")]
	class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
	{
		[Log]
		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			switch (formTypeEx)
			{
				case "DORBEFEN_BTPert":
					var form = eventInfo.CurrentForm;
					MenuItem mMenu = ConnectionHolder.Application.Menus.Item("1280") as MenuItem;
					// The Exists check means RemoveEx runs only when the entry is actually
					// present, for example not on a later right-click after it was already
					// removed.
					if (mMenu.SubMenus.Exists("whtThsCtx"))
						mMenu.SubMenus.RemoveEx("whtThsCtx");
					break;
				default:
					break;
			}
		}

		[Log]
		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
		}
	}
}
