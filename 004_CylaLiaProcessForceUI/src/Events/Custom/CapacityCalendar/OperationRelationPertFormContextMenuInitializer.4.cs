/*
 * Before a context menu opens on forms of type "DORBEFEN_ORPert", strips the "whtThsCtx" entry
 * from the submenus of application menu "1280" when it is there; the after-right-click handler
 * does no work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_ORPert")]
    internal class OperationRelationPertFormContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ORPert")
                {
                    var form = eventInfo.CurrentForm;
                    var dataMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // The Exists check leaves a menu without the entry untouched, so RemoveEx is
                    // only called for an entry that is present.
                    if (dataMenu.SubMenus.Exists("whtThsCtx"))
                    {
                        dataMenu.SubMenus.RemoveEx("whtThsCtx");
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Nothing is done once the menu has been shown.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }
    }
}
