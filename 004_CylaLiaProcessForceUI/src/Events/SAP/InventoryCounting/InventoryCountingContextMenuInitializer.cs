/*
 * Builds the right-click context menu for forms of type "1474000001". Before the click it passes
 * the form to a ContextMenuManager, builds the shared matrix menu collection if that is not yet
 * done, and lets MatrixContextMenuManager add entries through the manager's CreationManager. It
 * then finalizes the menu. The after-click handler only fetches the current form and does nothing
 * with it.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    internal class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer() : base()
        {
            // One manager per handler instance, reused on every right click of this form type.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                var form = eventInfo.CurrentForm;

                this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The matrix collection is static, so it is built on the first right click and
                // skipped after that.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);

                // Called after both the base entries and the matrix entries have been added, so it
                // sees the full menu.
                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                var form = eventInfo.CurrentForm;
            }
        }
    }
}
