/*
 * Removes the whtThsCtx entry from the 1280 menu before the right-click menu opens on a
 * DORBEFEN_BTPert form, so that entry is not shown there. The after-click handler does nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only the DORBEFEN_BTPert form type is acted on. Right-clicks on any other form
                // leave the menu as it is.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    _ = eventInfo.CurrentForm;
                    var markMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // The removal is tried only when the entry is present, for example not on a
                    // second right-click after it is already gone.
                    if (markMenu.SubMenus.Exists("whtThsCtx"))
                    {
                        markMenu.SubMenus.RemoveEx("whtThsCtx");
                    }
                }
            }
            catch
            {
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
