/*
 * Prepares the context menu before a right-click, but only on form type DORBEFEN_RscCalendar and
 * only over the WrkHrsMtx, WrkHExMtx or HolidsMtx matrix. It builds MatrixContextMenuManager's
 * matrix collection on first use, then passes menu 1280 to InitializeContextMenu.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers.RegionalSettings;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.Scheduling;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
    [EnableEvent("DORBEFEN_RscCalendar")]
    class ResourceCalendarContextMenuInitializer : ApplicationRightClickEvent
    {

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_RscCalendar")
                {
                    if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                    {
                        // The flag keeps the collection from being rebuilt, so it is initialized
                        // on the first qualifying right-click and reused after that.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        // Menu 1280 is fetched by ID and passed by ref, so InitializeContextMenu
                        // may replace the reference held in mnu.
                        var mnu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref mnu);

                    }
                }



            }
            catch (Exception)
            {
                throw;

            }
        }
        /// <summary>
        /// Nothing runs after the right-click because all setup happens in the before phase.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
