/*
 * Handles context-menu events for two form types. On a right-click on the "DORBEFEN_BTPert" form,
 * the first handler removes the "whtThsCtx" entry from the submenus of menu "1280" before the menu
 * shows. On the capacity calendar form, the second handler reacts after a menu click. It adds or
 * deletes a matrix row through MatrixContextMenuManager, then disposes the context menu.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    #region BatchTraceability

    [Log(AttributePriority = 50)]
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_BTPert")]
    internal class BatchTraceabilityPertContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            // Repeats the form type from the attribute, so any other form type leaves the menu
            // untouched.
            if (formTypeEx == "DORBEFEN_BTPert")
            {
                var form = eventInfo.CurrentForm;
                var oMenu = ConnectionHolder.Application.Menus.Item("1280");

                // Checking Exists first means removal is attempted only when the entry is present;
                // otherwise the right-click changes nothing.
                if (oMenu.SubMenus.Exists("whtThsCtx"))
                    oMenu.SubMenus.RemoveEx("whtThsCtx");
            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
        }
    }

    #endregion

    [Log(AttributePriority = 50)]
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CapCalendar")]
    internal class CapacityCalendarContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Any event type other than Create or Delete falls through both branches, so nothing
            // is added or deleted and the menu is not disposed.
            if (CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Create)
            {
                // A fresh capacity calendar document is built on every click, with string.Empty as
                // the key. The `as` cast yields null if the factory returns another type.
                UI.Events.Helpers.MatrixContextMenuManager.AddRow(menuEvent,
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.CapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                // Disposal comes only after the row change has been made.
                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(
                         menuEvent) ==
                     CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // Mirrors the Create branch, passing a newly created capacity calendar document to
                // DeleteRow.
                UI.Events.Helpers.MatrixContextMenuManager.DeleteRow(menuEvent,
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.CapacityCalendar) as API.Documents.CapacityCalendar.ICapacityCalendar);
                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
