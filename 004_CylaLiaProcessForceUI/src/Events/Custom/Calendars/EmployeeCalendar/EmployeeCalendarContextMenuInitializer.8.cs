/*
 * Before a right-click menu opens on one of three matrices of the employee calendar form, this
 * prepares the shared matrix collection once. It then passes the menu fetched by id "1280" to
 * MatrixContextMenuManager, which builds the context menu.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_EmpCalendar")
            {
                if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                {
                    // The matrix collection is initialized only on the first qualifying
                    // right-click, and later clicks reuse it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MenuItem popUpMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref popUpMenu);
                }
            }
        }

        /// <summary>
        /// Nothing runs after the right-click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
