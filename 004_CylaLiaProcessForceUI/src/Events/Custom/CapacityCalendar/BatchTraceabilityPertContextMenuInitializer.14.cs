/*
 * Handles right-click events on forms of type DORBEFEN_BTPert. Before the context menu opens, it
 * removes the whtThsCtx entry from the sub-menus of application menu 1280 if that entry exists.
 * All other handling is left to the base class.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.Pert;
using CylaLia.ProcessForce.UI.Utils.CapacityCalendarPert;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_BTPert")]
	internal class BatchTraceabilityPertContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
	{
		public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);

			try
			{
				switch (formTypeEx)
				{
					case "DORBEFEN_BTPert":
						var _ = eventInfo.CurrentForm;
						SAPbouiCOM.MenuItem m = ConnectionHolder.Application.Menus.Item("1280");
						// RemoveEx runs only when the entry is present, so this step can repeat on
						// every right-click without depending on an earlier removal.
						if (m.SubMenus.Exists("whtThsCtx"))
							m.SubMenus.RemoveEx("whtThsCtx");
						break;
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
			base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);

			switch (formTypeEx)
			{
				default:
					break;
			}
		}
    }
}
