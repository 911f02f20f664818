/*
 * Before the context menu opens on a DORBEFEN_BTPert form, the submenu entry "whtThsCtx" is
 * removed from menu "1280" when it exists. The after-click handler does nothing, and errors are
 * rethrown unchanged.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// Registers this right-click handler for the DORBEFEN_BTPert form type only.
    /// </summary>
    [EnableEvent("DORBEFEN_BTPert")]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Repeats the form-type filter, so the removal runs only for this form type.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    var f = eventInfo.CurrentForm;
                    var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    // Exists is checked first, so RemoveEx is called only when the entry is
                    // present.
                    if (menuItem.SubMenus.Exists("whtThsCtx")) menuItem.SubMenus.RemoveEx("whtThsCtx");
                }
            }
            catch (System.Exception ex) { throw; }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
