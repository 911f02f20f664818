/*
 * Before the context menu opens on the "DORBEFEN_BTPert" form, removes the "whtThsCtx" entry from
 * the submenus of menu "1280" so it is not offered there; the after-click hook does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
                MenuItem actionsItem;

                Form pertForm = eventInfo.CurrentForm;
                actionsItem = ConnectionHolder.Application.Menus.Item("1280");
                // RemoveEx is guarded by Exists, so it runs only when the entry is present.
                if (actionsItem.SubMenus.Exists("whtThsCtx"))
                {
                    actionsItem.SubMenus.RemoveEx("whtThsCtx");
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
