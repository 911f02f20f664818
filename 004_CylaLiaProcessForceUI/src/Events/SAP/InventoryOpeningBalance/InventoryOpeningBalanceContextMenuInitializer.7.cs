/*
 * Builds the right-click menu for forms of type "1474000005". Before the menu opens, it prepares
 * the shared context-menu manager for the current form and creates the matrix menu collection the
 * first time it is needed. It then adds matrix entries through the manager's creation manager and
 * finishes the menu. The after-click handler does no further work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryOpeningBalanceContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000005")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The matrix collection is static shared state, so it is built once on first use
                // and must exist before InitializeContextMenuEx reads it.
                if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    Helpers.MatrixContextMenuManager.InitializeMatrixCollection();


                Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                // Runs last so that it sees every entry added by the matrix step.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000005")
            {
                _ = eventInfo.CurrentForm;
            }
        }
    }
}
