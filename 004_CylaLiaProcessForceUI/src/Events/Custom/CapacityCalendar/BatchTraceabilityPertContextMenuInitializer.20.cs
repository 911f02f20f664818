/*
 * Before the context menu opens on a form of type DORBEFEN_BTPert, removes the submenu whtThsCtx
 * from application menu 1280 if it is present. The after-click handler does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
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
                // The handler may be called for any form, so the form type is checked and all
                // other forms keep their menu unchanged.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    _ = eventInfo.CurrentForm;
                    var mainMenu = ConnectionHolder.Application.Menus.Item("1280");

                    // RemoveEx runs only when the entry exists, so a right-click after the entry
                    // is already gone simply skips removal.
                    if (mainMenu.SubMenus.Exists("whtThsCtx"))
                        mainMenu.SubMenus.RemoveEx("whtThsCtx");
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }

}
