/*
 * For form type "1474000001", builds the right-click menu in a fixed order: the manager prepares
 * the form, the shared matrix menu collection is initialized if needed, matrix entries are added
 * through the manager's creation manager, and the menu is finalized.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [LogException]
    [EnableEvent("1474000001")]
    class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            // One manager per handler instance, reused across every right-click.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form,eventInfo,null);

                // The static collection is built on the first right-click only, so it exists
                // before InitializeContextMenuEx runs.
                if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                }

                Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        /// <summary>
        /// After a right-click it only reads the current form and changes nothing.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                Form oForm = eventInfo.CurrentForm;
            }
        }

    }
}
