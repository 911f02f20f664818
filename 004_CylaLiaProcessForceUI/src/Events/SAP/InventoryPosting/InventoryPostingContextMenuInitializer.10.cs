/*
 * Builds the right-click menu for inventory posting forms. The handler's ContextMenuManager first
 * prepares the menu. The static matrix menu collection is initialised once if needed and adds its
 * entries through CreationManager. FinalInitializeMenu then completes the menu, so entries must be
 * added between these two calls.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")] // Inventory Posting 1474000006 SAP
    internal class InventoryPostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryPostingContextMenuInitializer()
        {
            // Every instance of this handler builds its own manager with the argument false.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000006")
            {
                var form = eventInfo.CurrentForm;

                this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The collection is static and shared by all handlers; the flag keeps it from
                // being rebuilt on every right-click.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();

                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);

                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000006")
            {
                var form = eventInfo.CurrentForm;
            }
        }
    }
}
