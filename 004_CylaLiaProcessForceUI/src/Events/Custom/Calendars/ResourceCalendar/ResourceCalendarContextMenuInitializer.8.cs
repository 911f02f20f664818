/*
 * Builds the row context menu when the user right-clicks the WrkHrsMtx, WrkHExMtx or HolidsMtx
 * matrix on the resource calendar form. The shared matrix collection in MatrixContextMenuManager
 * is set up lazily on the first such click. The menu is then built under menu item "1280".
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Common;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form type is checked again, so right-clicks on other forms or other items leave
            // the menu unchanged.
            if (formTypeEx == "DORBEFEN_RscCalendar")
            {
                if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                {
                    // This flag keeps the collection from being set up more than once across
                    // repeated right-clicks.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MenuItem parent = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref parent);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            
        }
    }
}
