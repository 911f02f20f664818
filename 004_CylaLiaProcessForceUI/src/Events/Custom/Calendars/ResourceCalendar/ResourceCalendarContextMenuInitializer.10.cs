/*
 * Builds the custom context menu when the user right-clicks one of three matrices on the resource
 * calendar form. It sets up the shared matrix collection once, on the first such click, and then
 * builds the menu from application menu item "1280".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    internal class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        [ExceptionLoggingAspect, LogException(LogLevel.Warning), ExtremeTraceLoggingAspect]

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on any other form type are ignored.
            if (formTypeEx == "DORBEFEN_RscCalendar")
            {
                if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                {
                    // The initialization flag lets later right-clicks reuse the collection built
                    // on the first one.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MenuItem fileMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // fileMenu is passed by ref, so InitializeContextMenu can replace the local
                    // reference.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref fileMenu);
                }
            }
        }
        /// <summary>
        /// The after-right-click stage does nothing.
        /// </summary>
        [ExceptionLoggingAspect, LogException(LogLevel.Warning), ExtremeTraceLoggingAspect]

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
