/*
 * Adds a per-row context menu item to the routing operation relations form. The constructor sets
 * up one shared ContextMenuManager holding a single dynamic item. That item is enabled only for
 * clicks on "oprGrd", and its unique ID is built from the clicked form and row. On each
 * right-click of this form type, the before-handler runs BeforeRightClickEx and then
 * FinalInitializeMenu. The after-handler then calls AfterRightClickEx on the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations
{
    [EnableEvent("DORBEFEN_RtgOprRel")]
    [ExtremeLoggingAspect]
    internal class RoutingOperationRelationsContextMenuInitializator : ApplicationRightClickEvent
    {
        /// <summary>
        /// Created once per instance and shared by both right-click handlers.
        /// </summary>
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public RoutingOperationRelationsContextMenuInitializator() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // The item is dynamic: its enable check and unique ID come from the two delegates,
            // which are evaluated on each right-click rather than fixed here.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty,
                                                        "DORBEFEN_ADDMORROWS_Delete_Row_Menu_Item",
                                                        ContextMenuType.String,
                                                        ContextMenuItemType.Dynamic,
                                                        IsMatrixMenuAddEnabled,
                                                        GetMatrixMenuDeleteRowUid),
                                                        1);
        }

        private string GetMatrixMenuDeleteRowUid(Form form, PContextMenuInfo eventInfo)
        {
            // The unique ID joins form UID and clicked row, e.g.
            // "DORBEFEN_RtgOprRel_Delete_Row|F_12|3" for row 3, so each row gets its own menu entry.
            return $"DORBEFEN_RtgOprRel_Delete_Row|{eventInfo.FormUID}|{eventInfo.Row.ToString()}";
        }

        private bool IsMatrixMenuAddEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Only a click on item "oprGrd" gives true; the form and udo arguments are not read.
            return eventInfo.ItemUID == "oprGrd";
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form type is checked again here, so the manager acts only for this form.
            if (formTypeEx == "DORBEFEN_RtgOprRel")
            {
                var form = eventInfo.CurrentForm;
                // BeforeRightClickEx gets null as its third argument and must run before
                // FinalInitializeMenu on the same form.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // BubbleEvent is not read in either handler.
            if (formTypeEx == "DORBEFEN_RtgOprRel")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
