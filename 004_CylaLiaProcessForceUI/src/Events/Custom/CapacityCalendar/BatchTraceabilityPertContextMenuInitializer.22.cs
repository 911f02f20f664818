/*
 * Before the right-click menu opens on a DORBEFEN_BTPert form, it removes the whtThsCtx entry from
 * menu "1280", so that entry is not offered there. The Exists check means RemoveEx is called only
 * when the entry is present. The After handler does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_BTPert")
            {
                var frm = eventInfo.CurrentForm;
                MenuItem contextMenu = ConnectionHolder.Application.Menus.Item("1280");
                if (contextMenu.SubMenus.Exists("whtThsCtx"))
                    contextMenu.SubMenus.RemoveEx("whtThsCtx");
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        { }
    }
}
