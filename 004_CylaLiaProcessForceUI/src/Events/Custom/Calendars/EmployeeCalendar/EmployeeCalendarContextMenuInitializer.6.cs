/*
 * Prepares the right-click menu for three matrices on the employee calendar form. It sets up the
 * shared matrix collection in MatrixContextMenuManager when needed, then hands the manager the
 * form type, click info and a menu item fetched from the application.
 */
#region Std Using
using System;
#endregion
#region Using

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;
#endregion
namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar 
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            // Right-clicks on other forms or items get no handling.
            if (formTypeEx == "DORBEFEN_EmpCalendar" && (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx"))
            {
                // The collection is built only when the manager reports it is not yet initialized.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                var deleteRowMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                // The menu item is passed by reference, so the manager may replace it.
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref deleteRowMenuItem);
            }
        }

        /// <summary>
        /// All handling happens before the menu opens, so this handler does nothing.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
        }
    }
}
