/*
 * Builds the right-click context menu for forms of type 1474000001. Before the menu appears, the
 * context menu manager prepares it for the form. The shared matrix menu collection then adds its
 * entries through that manager's creation manager, and the manager finishes the menu. The
 * after-click hook only reads the current form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    [ExtremeLog]
    class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer() : base()
        {
            // Each handler instance gets its own manager.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                Form form = eventInfo.CurrentForm;

                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The matrix collection is static and is built once, on the first right-click that
                // reaches this check.
                if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // This runs after BeforeRightClickEx and before FinalInitializeMenu, so matrix
                // entries are created through the manager before the menu is completed.
                Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                Form contextMenuForm = eventInfo.CurrentForm;
            }
        }
    }
}
