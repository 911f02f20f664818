/*
 * Prepares a shared context menu when the user right-clicks one of three matrices on the employee
 * calendar form. Clicks on other forms or items do nothing, and the after-click handler does no
 * work. On a matching click, the matrix collection is set up on first use, menu "1280" is fetched
 * from the application, and both go to MatrixContextMenuManager.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_EmpCalendar")
                {
                    if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                    {
                        // The collection must exist before InitializeContextMenu runs, so the
                        // first qualifying right-click builds it once.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                        // The menu is passed by reference, so the manager may replace it.
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
                    }
                }

                
                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            try
            {
                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
