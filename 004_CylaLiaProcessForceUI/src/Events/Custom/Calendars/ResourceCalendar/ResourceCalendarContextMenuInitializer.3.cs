/*
 * Builds the matrix context menu when the user right-clicks the work hours, extended work hours or
 * holidays list on the resource calendar matrix form. Right-clicks on any other form or item are
 * ignored. The manager's matrix collection is set up lazily on the first qualifying right-click.
 * The menu is then placed using application menu "1280", and the companion handler acts on its
 * items.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == DocumentTypes.ResourceCalendar.ResourceCalendarMatrixForm)
            {
                if (eventInfo.ItemUID == DocumentTypes.ResourceCalendar.ResourceCalendarWorkHoursList || eventInfo.ItemUID == DocumentTypes.ResourceCalendar.ResourceCalendarWorkHoursExtList || eventInfo.ItemUID == DocumentTypes.ResourceCalendar.ResourceCalendarHolidaysList)
                {
                    // The flag check keeps the collection from being rebuilt on every right-click
                    // while it stays set.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MenuItem location = ConnectionHolder.Application.Menus.Item("1280");
                    // Location is passed by reference, so the manager may change which menu item
                    // this variable refers to.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref location);
                }
            }
        }

        /// <summary>
        /// No work is needed after the right-click; the menu is already built in the before
        /// handler.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }
}
