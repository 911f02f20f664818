/*
 * Prepares the custom context menu when one of three matrices on the DORBEFEN_RscCalendar form is
 * right-clicked. It initializes the manager's matrix collection on first use, then hands the click
 * info and menu item "1280" to MatrixContextMenuManager. The resulting create and delete entries
 * are handled after the click by the menu event handler.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_RscCalendar")
            {
                // Right-clicks on any other item skip the custom menu setup.
                if (eventInfo.ItemUID == "WrkHrsMtx"
                    || eventInfo.ItemUID == "WrkHExMtx"
                    || eventInfo.ItemUID == "HolidsMtx")
                {
                    // The flag keeps the collection from being built again on later right-clicks.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    SAPbouiCOM.MenuItem sapMenuitem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref sapMenuitem);
                }

            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

    }
}
