/*
 * Before a right-click menu opens on the "DORBEFEN_ORPert" form, this handler looks up application
 * menu "1280" and removes its "whtThsCtx" submenu if that submenu is there; the after-click
 * handler does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Constants;
using CylaLia.ProcessForce.UI.ExtensionMethods;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ORPert")]
    class OperationRelationPertFormContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form type is tested again here, so any other form reaching this handler leaves
            // the menus unchanged.
            if (formTypeEx == "DORBEFEN_ORPert")
            {
                SAPbouiCOM.Form form = (SAPbouiCOM.Form)eventInfo.CurrentForm;
                SAPbouiCOM.MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                // The existence check guards RemoveEx, so a right-click without the entry changes
                // nothing.
                if (menuItem.SubMenus.Exists("whtThsCtx"))
                    menuItem.SubMenus.RemoveEx("whtThsCtx");
                else
                    return;
            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }
}
