/*
 * Prepares the row context menu when a user right-clicks one of three matrices on the resource
 * calendar form. The before hook sets up the manager's matrix collection if needed, fetches
 * application menu item "1280" and hands it, with the event, to InitializeContextMenu. The after
 * hook is empty. ResourceCalendarContextMenuEventHandler then acts on the chosen entry.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on any other form type or item return without touching the menu.
            if (formTypeEx == "DORBEFEN_RscCalendar")
                if (eventInfo.ItemUID == "WrkHrsMtx"
                    || eventInfo.ItemUID == "WrkHExMtx"
                    || eventInfo.ItemUID == "HolidsMtx")
                {
                    // The collection is built on the first qualifying right-click only; the flag
                    // stops later right-clicks from rebuilding it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    SAPbouiCOM.MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menuItem);
                }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) { }
    }
}
