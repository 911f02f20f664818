/*
 * Builds the right-click menu for form type 1474000001. Before the menu opens, the context menu
 * manager prepares it for the form and the shared matrix menu collection is set up. Matrix entries
 * are then added through the manager's CreationManager, and the menu is finalized. The after
 * handler only reads the current form.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    using System;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    [Core.UI.Attributes.EnableEvent("1474000001")]
    internal class InventoryCountingContextMenuInitializer : Core.UI.Events.ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            // One manager is created per handler instance and reused on every right-click.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            try
            {
                // The attribute already registers this type, but the check still skips any other
                // form type that reaches the handler.
                if (formTypeEx == "1474000001")
                {
                    var oForm = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);
                    // The static collection is set up only once, on the first right-click while
                    // the flag is false, so that it exists before InitializeContextMenuEx reads
                    // it.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(oForm.TypeEx,eventInfo,
                        _contextMenuManager.CreationManager);
                    // This runs last so the menu is completed only after both the base entries and
                    // the matrix entries have been added.
                    _contextMenuManager.FinalInitializeMenu(oForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000001")
                {
                    var oForm = eventInfo.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
