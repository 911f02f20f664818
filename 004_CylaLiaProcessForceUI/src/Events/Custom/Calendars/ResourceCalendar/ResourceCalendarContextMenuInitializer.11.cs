/*
 * Sets up the row context menu when the user right-clicks one of three matrices on the resource
 * calendar form. The first time, it initializes the matrix collection that
 * MatrixContextMenuManager shares. It then passes the application menu item with the ID "1280" to
 * InitializeContextMenu. The menu-click handler for this form later reads the menu built here.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    [ExtremeDebug]
    [ExtremeWarning]
    internal class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);
            try
            {
                // Right-clicks that arrive for other form types are ignored.
                if (formTypeEx == "DORBEFEN_RscCalendar")
                {
                    // Only the working-hours, exception and holidays matrices get the custom menu.
                    if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                    {
                        // The static flag ensures the shared collection is built only once.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        var MenuItem = ConnectionHolder.Application.Menus.Item("1280");
                        // The menu item is passed by reference together with the form type and
                        // click info.
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref MenuItem);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
        }
    }
}
