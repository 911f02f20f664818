/*
 * Adds a dynamic right-click menu entry to forms of type DORBEFEN_MORRel. The constructor
 * registers the entry once with a shared context menu manager. Each right click on that form type
 * runs the manager's before step and finalizes the menu, then its after step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using Resource = ProcessForce.Properties.Resources;
using SBO = SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        public ManufacturingOrderRelationsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // Registers one dynamic entry with an empty caption; IsMatrixMenuAddEnabled decides
            // whether it applies and GetMatrixMenuDelUid supplies its uid.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_MatrixContextMenuDel", ContextMenuType.String, ContextMenuItemType.Dynamic, IsMatrixMenuAddEnabled
                , getMenuItemUid: GetMatrixMenuDelUid), 1);
        }
        private string GetMatrixMenuDelUid(SBO.Form form, PContextMenuInfo eventInfo)
        {
            // The uid combines form UID and row, e.g. form "F1", row 3 gives "MorRelDel|F1|3".
            return $"MorRelDel|{eventInfo.FormUID}|{eventInfo.Row}";
        }
        private bool IsMatrixMenuAddEnabled(SBO.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // The entry is enabled only when the click lands on the item "DataGrid".
            return eventInfo.ItemUID == "DataGrid";
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MORRel")
            {
                SBO.Form form = eventInfo.CurrentForm;
                // Passes null as the third argument, then finalizes the menu for this form.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MORRel")
            {
                var form = eventInfo.CurrentForm;
                // Runs the manager's after-click step for the same form type.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
