/*
 * Builds the right-click context menu for form type "1474000006". Before the menu opens, the
 * context menu manager prepares the form, the matrix menu collection is built if needed, matrix
 * entries are added through the manager's creation manager, and the menu is finalized. That order
 * matters because the entries are added between preparation and finalization. The after-click
 * handler only reads the current form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Contexts;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    internal class InventoryPostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryPostingContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        [Log]
        [CatchAll]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000006")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                // The matrix collection is reached through the helper class rather than this
                // instance, so it is built on the first right-click and reused after that.
                if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        [Log]
        [CatchAll]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000006")
            {
                _ = eventInfo.CurrentForm;
            }
        }
    }
}
