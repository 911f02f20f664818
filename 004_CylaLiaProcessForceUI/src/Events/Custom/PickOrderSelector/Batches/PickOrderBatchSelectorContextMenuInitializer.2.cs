/*
 * Adds a dynamic text entry at the top of the right-click menu on form type
 * "DORBEFEN_POrdBtchSel", offered only when the batch grid "grdBatches" or "grdBtch" is clicked.
 * Before the menu opens, the shared manager processes the click and finalizes the menu; after the
 * click, the manager handles the same form again.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

using ContextMenuItem = CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_POrdBtchSel")]
    class PickOrderBatchSelectorContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public PickOrderBatchSelectorContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // The enable check and the ID builder below are passed in as delegates.
            _contextMenuManager.Add(new ContextMenuItem(OpenPickOrdersReportForBatch, OpenPickOrdersReportForBatch,
                ContextMenuType.String, ContextMenuItemType.Dynamic, IsPOReportEnabled, GetPOReportUID), Position: 0);
        }
        bool IsPOReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo) => eventInfo.ItemUID == "grdBatches" || eventInfo.ItemUID == "grdBtch";
        /// <summary>
        /// For example, on form UID "F1" at row 3 this gives the entry constant, then "|F1|3", so
        /// each form and row gets a distinct ID.
        /// </summary>
        string GetPOReportUID(Form form, PContextMenuInfo eventInfo) => $"{OpenPickOrdersReportForBatch}|{eventInfo.FormUID}|{eventInfo.Row}";
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_POrdBtchSel")
            {
                var currentForm = eventInfo.CurrentForm;

                // The click is handled first, then the menu is finalized.
                _contextMenuManager.BeforeRightClickEx(currentForm, eventInfo);
                _contextMenuManager.FinalInitializeMenu(currentForm);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_POrdBtchSel")
            {
                var currentForm = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(currentForm);
            }
        }
    }
}
