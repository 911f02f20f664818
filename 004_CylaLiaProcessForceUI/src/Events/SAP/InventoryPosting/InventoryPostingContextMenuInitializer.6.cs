/*
 * Builds the context menu when a form of type "1474000006" is right-clicked. The manager prepares
 * the menu for the clicked form, the shared matrix helper adds its entries through the manager's
 * creation manager, and the manager then finalizes the menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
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

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form;

            if (formTypeEx == "1474000006")
            {
                form = eventInfo.CurrentForm;


                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // The matrix collection is static helper state, built on the first right-click
                // only, and must exist before InitializeContextMenuEx reads it.
                if (false == Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                }
                Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                // Runs last so that every entry added above is part of the finalized menu.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form;
            if (formTypeEx == "1474000006")
            {
                form = eventInfo.CurrentForm;
            }
        }
    }
}
