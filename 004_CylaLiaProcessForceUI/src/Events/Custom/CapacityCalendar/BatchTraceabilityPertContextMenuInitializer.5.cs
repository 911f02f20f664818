/*
 * Hooks right-clicks on forms of type "DORBEFEN_BTPert". Before their context menu opens, it
 * removes the "whtThsCtx" submenu from menu "1280" when that entry is present. Nothing is done
 * after the menu opens.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only this form type is changed; any other form type passes through untouched.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    SAPbouiCOM.MenuItem viewMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // Checking Exists first means RemoveEx runs only when the entry is there, so a
                    // later right-click with it already gone skips the removal.
                    if (viewMenu.SubMenus.Exists("whtThsCtx") == true)
                        viewMenu.SubMenus.RemoveEx("whtThsCtx");
                }
            }
            catch
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
