/*
 * Before a context menu opens on the DORBEFEN_ORPert form, removes the whtThsCtx entry from
 * application menu 1280 if it is there.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_ORPert")]
    internal class OperationRelationPertFormContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Forms of any other type skip the removal.
            if (formTypeEx == "DORBEFEN_ORPert")
            {
                var form = eventInfo.CurrentForm;

                var recordsMenu = ConnectionHolder.Application.Menus.Item("1280");

                // Checking Exists first means removal is only attempted when the entry is present.
                if (recordsMenu.SubMenus.Exists("whtThsCtx"))
                    recordsMenu.SubMenus.RemoveEx("whtThsCtx");
            }
        }

        /// <summary>
        /// Does nothing, so the removed entry is not restored here.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
