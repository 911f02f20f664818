/*
 * Before a context menu opens on a form of the matching type, removes the submenu entry
 * "whtThsCtx" from menu "1280" if it is present. All the work happens in the before-click handler,
 * and the after-click handler does nothing.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// Handles right-clicks only on forms of type DORBEFEN_ORPert; the same type is checked again
    /// inside OnRightClickBefore.
    /// </summary>
    [EnableEvent("DORBEFEN_ORPert")]
    class OperationRelationPertFormContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ORPert")
                {
                    var form = eventInfo.CurrentForm;
                    // The menu is looked up by its unique ID through the shared application
                    // connection.
                    var sapMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // Removal runs only when the entry exists, so right-clicks where it is already
                    // absent skip it.
                    if (sapMenu.SubMenus.Exists("whtThsCtx"))
                    {
                        sapMenu.SubMenus.RemoveEx("whtThsCtx");
                    }
                }
            }
            catch (Exception exception)
            {
                // A bare rethrow keeps the original stack trace.
                throw ;
            }
        }

        /// <summary>
        /// Does nothing once the menu has opened.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
