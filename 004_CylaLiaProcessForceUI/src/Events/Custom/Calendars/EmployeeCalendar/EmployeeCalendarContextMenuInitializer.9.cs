/*
 * Prepares the row context menu when the user right-clicks one of three matrices on the employee
 * calendar form. The shared matrix menu helper builds its matrix collection on first use, then
 * receives the application menu item "1280" to set up the menu for the clicked item.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Application;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_EmpCalendar")
            {
                if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx" )
                {
                    // The collection is built once and reused by every later right-click on these
                    // matrices.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    SAPbouiCOM.MenuItem item = ConnectionHolder.Application.Menus.Item("1280");
                    Helpers.MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref item);
                }
            }

            return;

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
