/*
 * Builds the right-click menu for forms of type "1474000006". Before the menu opens, the
 * instance's context menu manager prepares the form. The shared matrix collection is then set up
 * if it is not yet initialized, matrix entries are added through the manager's creation manager,
 * and the menu is finalized. The after-click handler only reads the current form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.MenuEvents;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryPostingContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(useMatrixsMenu: false);
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000006")
            {
                var form = eventInfo.CurrentForm;

                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The matrix collection is static shared state, so only the first right-click
                // initializes it.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                // Finalizing runs last, after every entry from both managers has been added.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000006")
            {
                _ = eventInfo.CurrentForm;
            }
        }
    }
}
