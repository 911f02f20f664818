/*
 * Before the right-click menu opens on a DORBEFEN_BTPert form, this removes the whtThsCtx submenu
 * from menu item "1280". The after-click handler does nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_BTPert")]
    class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_BTPert")
            {
                SAPbouiCOM.MenuItem item = ConnectionHolder.Application.Menus.Item("1280");
                // The Exists check means RemoveEx is only called when the entry is actually
                // present.
                if (item.SubMenus.Exists("whtThsCtx"))
                {
                    item.SubMenus.RemoveEx("whtThsCtx");
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
