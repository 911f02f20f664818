/*
 * Before the right-click menu opens on a DORBEFEN_BTPert form, takes the "whtThsCtx" entry out of
 * menu "1280" so it is not offered there.
 */
using CylaLia.Core.Interfaces.Repository;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// Runs only for forms of type DORBEFEN_BTPert, where right-click must not offer the "what's this"
    /// entry.
    /// </summary>
    [Log()]
    [EnableEvent("DORBEFEN_BTPert")]
    class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form type is checked again inside the handler, so removal happens only for this
            // form type.
            if (formTypeEx == "DORBEFEN_BTPert")
            {
                var f = eventInfo.CurrentForm;
                var menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                // Removal is attempted only if the entry is present, so a repeated right-click
                // that finds it already gone does nothing.
                if (menu.SubMenus.Exists("whtThsCtx"))
                {
                    menu.SubMenus.RemoveEx("whtThsCtx");
                }
            }
        }
        /// <summary>
        /// Nothing is restored after the click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
