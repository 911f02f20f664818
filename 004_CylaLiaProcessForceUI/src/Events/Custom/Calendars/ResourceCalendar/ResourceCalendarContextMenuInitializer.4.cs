/*
 * Builds the matrix context menu when the user right-clicks one of the three matrices on the
 * resource calendar form. On the first qualifying right-click, the shared matrix collection is
 * initialized. The helper then receives the application menu with ID "1280" along with the click
 * details. The add-row and delete clicks from that menu are handled by the menu event handler.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_RscCalendar")
            {
                if (eventInfo.ItemUID == "WrkHrsMtx" ||
                    eventInfo.ItemUID == "WrkHExMtx" ||
                    eventInfo.ItemUID == "HolidsMtx")
                {
                    // The flag makes the setup happen once, so later right-clicks reuse the same
                    // collection instead of rebuilding it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MenuItem contextMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // The menu is passed by ref, so the helper can replace the reference it was
                    // given.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenu);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
