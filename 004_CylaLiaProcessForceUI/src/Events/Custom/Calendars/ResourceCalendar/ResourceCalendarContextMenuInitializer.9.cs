/*
 * Builds the matrix context menu on the resource calendar form before a right-click is processed.
 * It only reacts to right-clicks on the working-hours, exceptional-working-hours or holidays
 * matrix. It sets up the shared matrix collection once, then creates the menu under an application
 * menu.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent(FormsUIDConst.RscCalendar.FormUID)]
    internal class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Compares the form type with the same UID used in the EnableEvent attribute; other
            // forms are ignored.
            if (formTypeEx == FormsUIDConst.RscCalendar.FormUID)
            {
                if (eventInfo.ItemUID == FormsUIDConst.RscCalendar.WorkingHoursMatrixUID || eventInfo.ItemUID == FormsUIDConst.RscCalendar.ExceptionalWorkingHoursMatrixUID || eventInfo.ItemUID == FormsUIDConst.RscCalendar.HolidaysMatrixUID)
                {
                    // The collection is static state on MatrixContextMenuManager, set up on the
                    // first matching right-click and reused afterwards.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // The parent menu is fetched by UID "1280" from the connected application's
                    // menus and passed by ref.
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
