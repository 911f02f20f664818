/*
 * Builds the right-click menu for form type "1474000001" before it is shown. The instance's
 * ContextMenuManager prepares the menu, the shared matrix menu collection is set up on first use,
 * and matrix entries are added through the manager's CreationManager. FinalInitializeMenu then
 * completes the menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    internal class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            // Each handler instance creates one manager and reuses it for every right-click.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                // The collection is static, so this check sets it up once, on the first
                // right-click, before InitializeContextMenuEx reads it.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                Form form = eventInfo.CurrentForm;
            }
        }
    }
}
