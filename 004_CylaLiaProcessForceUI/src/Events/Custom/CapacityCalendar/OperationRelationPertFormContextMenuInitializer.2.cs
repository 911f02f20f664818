/*
 * Before a context menu opens on the DORBEFEN_ORPert form, removes the whtThsCtx entry from the
 * submenus of application menu 1280. The after-click handler does no work.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_ORPert")]
    internal class OperationRelationPertFormContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only this form type is affected. For any other form the handler returns without
                // changing the menus.
                if (formTypeEx == "DORBEFEN_ORPert")
                {
                    var form = eventInfo.CurrentForm;

                    var menu = ConnectionHolder.Application.Menus.Item("1280");
                    // Exists is checked first, so RemoveEx runs only when the entry is present.
                    if (menu.SubMenus.Exists("whtThsCtx"))
                        menu.SubMenus.RemoveEx("whtThsCtx");
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after the menu is shown.
        /// </summary>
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
