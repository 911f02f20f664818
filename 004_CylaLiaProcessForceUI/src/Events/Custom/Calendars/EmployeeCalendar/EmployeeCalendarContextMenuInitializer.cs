/*
 * Sets up a context menu for the employee calendar form before its right-click menu opens. It acts
 * only on the three matrices listed below, and first lazily fills MatrixContextMenuManager's
 * shared matrix collection. The after-click handler does nothing.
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
            try
            {
                if (formTypeEx == "DORBEFEN_EmpCalendar")
                {
                    if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                    {
                        // The collection is built once, on the first matching right-click, so that
                        // InitializeContextMenu can use it.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        // The menu item is passed by ref, so InitializeContextMenu may reassign
                        // it.
                        MenuItem contextMenu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenu);
                    }
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
