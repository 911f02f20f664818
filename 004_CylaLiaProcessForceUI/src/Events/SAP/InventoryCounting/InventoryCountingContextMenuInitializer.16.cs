/*
 * Builds the right-click menu for inventory counting forms. The handler's ContextMenuManager first
 * prepares the menu. The static matrix menu collection is initialised on first use and adds its
 * entries through the manager's CreationManager. FinalInitializeMenu then completes the menu, so
 * entries are added only between preparation and finalisation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")] // Inventory Counting 1474000001 SAP
    internal class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            // Each handler instance gets its own manager, created with false.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                var form = eventInfo.CurrentForm;

                this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The collection is static and shared by all handlers, so the flag keeps it from
                // being built more than once.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();

                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);

                this._contextMenuManager.FinalInitializeMenu(form);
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
