/*
 * On a right-click over one of the resource calendar form's three matrices, this sets up the row
 * context menu through MatrixContextMenuManager. The menu click handler later uses the same
 * manager to classify the chosen entry.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on any other item or form leave the menu untouched.
            if (formTypeEx == "DORBEFEN_RscCalendar" && (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx"))
            {
                // The shared matrix collection is built lazily on the first qualifying right-click
                // and reused afterwards.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                // The menu is passed by ref, so InitializeContextMenu can replace the reference
                // held here.
                MenuItem nullablePopupMenu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref nullablePopupMenu);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
