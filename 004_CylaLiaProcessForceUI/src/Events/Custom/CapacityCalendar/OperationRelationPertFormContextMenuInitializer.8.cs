/*
 * Before a context menu opens on the operation relation PERT form, removes the "whtThsCtx" entry
 * from the submenus of menu "1280" when it is present. The handler that runs after the menu opens
 * does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_ORPert")]
    class OperationRelationPertFormContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ORPert")
            {
                Form form = eventInfo.CurrentForm;
                
                MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                // Checking Exists first means RemoveEx is called only when the entry is there.
                if (menu.SubMenus.Exists("whtThsCtx"))
                {
                    menu.SubMenus.RemoveEx("whtThsCtx");
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            
        }
    }
}
