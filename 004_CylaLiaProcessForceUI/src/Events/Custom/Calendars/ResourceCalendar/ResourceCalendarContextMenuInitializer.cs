/*
 * Prepares the custom context menu when the user right-clicks one of three matrices on the
 * resource calendar form, before the menu is shown. The helper's matrix collection is set up on
 * first use, then menu "1280" is fetched and handed to the helper to initialize.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Localization;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);

            // Filter form and matrices
            if (formTypeEx == "DORBEFEN_RscCalendar")
            {
                // Right-clicks elsewhere on this form get no custom menu.
                if (eventInfo.ItemUID == "WrkHrsMtx" ||
                    eventInfo.ItemUID == "WrkHExMtx" ||
                    eventInfo.ItemUID == "HolidsMtx")
                {
                    // This flag guard keeps the collection from being rebuilt on every
                    // right-click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    // Initialize context menu
                    MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                    // The menu is passed by reference, so the helper may replace the local
                    // reference.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
        }
    }
}
