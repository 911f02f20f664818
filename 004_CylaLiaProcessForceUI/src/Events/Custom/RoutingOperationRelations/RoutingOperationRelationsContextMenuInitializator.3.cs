/*
 * Adds a dynamic delete-row entry to the right-click menu of the DORBEFEN_RtgOprRel form. The
 * entry is registered once in the constructor with two delegates. One enables the entry only for
 * clicks on the oprGrd item; the other builds a menu id that encodes the form and the row. On each
 * right click, the manager prepares the menu before the click and finishes it after.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    class RoutingOperationRelationsContextMenuInitializator : Core.UI.Events.ApplicationRightClickEvent
    {
        public RoutingOperationRelationsContextMenuInitializator()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // No fixed uid is passed here, because GetMatrixMenuDeleteRowUid supplies one per
            // click.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_ADDMORROWS_Delete_Row_Menu_Item", ContextMenuType.String, ContextMenuItemType.Dynamic,
                new ContextMenuItem.IsEnabledDelegate(this.IsMatrixMenuAddEnabled),
                new ContextMenuItem.GetMenuItemUidDelegate(this.GetMatrixMenuDeleteRowUid)), 1);
        }

        /// <summary>
        /// The menu id carries the form UID and the clicked row, joined by '|', so one handler can
        /// find both; for form "F_12" and row 3 it is "DORBEFEN_RtgOprRel_Delete_Row|F_12|3".
        /// </summary>
        private string GetMatrixMenuDeleteRowUid(SAPbouiCOM.Form form, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return string.Concat("DORBEFEN_RtgOprRel_Delete_Row|", eventInfo.FormUID, "|", eventInfo.Row.ToString());
        }

        /// <summary>
        /// Enables the delete-row entry only when the right click is on the oprGrd item; any other
        /// item leaves it off.
        /// </summary>
        private bool IsMatrixMenuAddEnabled(SAPbouiCOM.Form form, ref API.Core.IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            bool ret = false;
            ret = eventInfo.ItemUID == "oprGrd";
            return ret;
        }

        public override void OnRightClickBefore(ref Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_RtgOprRel")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                // BeforeRightClickEx must run before FinalInitializeMenu, which completes the menu
                // for this click. No document is passed.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_RtgOprRel")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
