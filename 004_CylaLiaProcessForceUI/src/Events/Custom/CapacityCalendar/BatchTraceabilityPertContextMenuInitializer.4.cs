/*
 * Before a context menu opens on a DORBEFEN_BTPert form, takes the whtThsCtx entry out of the
 * submenus of application menu 1280, so the entry is not offered there; the after-click handler
 * does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_BTPert")
            {
                Form form = eventInfo.CurrentForm;
                SAPbouiCOM.MenuItem subMenu = ConnectionHolder.Application.Menus.Item("1280");
                // RemoveEx runs only when the entry is present; otherwise the menu is left
                // unchanged.
                if (subMenu.SubMenus.Exists("whtThsCtx"))
                {
                    subMenu.SubMenus.RemoveEx("whtThsCtx");
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
