/*
 * Builds the right-click context menu for form type 1474000001. A ContextMenuManager owned by this
 * handler is prepared, the shared matrix menu helper adds its entries through the manager's
 * CreationManager, and then the menu is finalized.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The matrix collection is static shared state: it is built on the first
                // right-click that finds it uninitialized and reused by later calls.
                if (!UI.Events.Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    UI.Events.Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                }

                UI.Events.Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                // This runs last, after the entries above have been added to the menu.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                var form = eventInfo.CurrentForm;
            }
        }
    }
}
