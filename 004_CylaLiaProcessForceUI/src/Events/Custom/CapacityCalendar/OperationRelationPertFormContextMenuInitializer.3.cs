/*
 * Before a right-click context menu opens on the "DORBEFEN_ORPert" form, removes the "whtThsCtx"
 * entry from the submenus of menu "1280"; the after-click handler does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_ORPert")]
    internal class OperationRelationPertFormContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Only this form type is handled; for any other form type the menu is left unchanged.
            if (formTypeEx == "DORBEFEN_ORPert")
            {
                var form = eventInfo.CurrentForm;
                var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                // Checking Exists first means removal is only attempted when the entry is present.
                if (menuItem.SubMenus.Exists("whtThsCtx"))
                    menuItem.SubMenus.RemoveEx("whtThsCtx");
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
