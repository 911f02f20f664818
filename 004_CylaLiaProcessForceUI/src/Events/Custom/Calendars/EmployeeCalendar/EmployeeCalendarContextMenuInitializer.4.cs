/*
 * Prepares context menus for the employee calendar form: a right-click on one of its three
 * matrices sets up the menu with the item "1280" from the application's menus, before the click is
 * handled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_EmpCalendar")
            {
                if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                {
                    // The manager's collection is static shared state, built on the first matrix
                    // right-click and reused after that.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MenuItem contextMenu = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    // Passed by ref, so the manager may replace the reference.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenu);
                }
            }
        }

        /// <summary>
        /// Nothing is done after the click.
        /// </summary>
        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
