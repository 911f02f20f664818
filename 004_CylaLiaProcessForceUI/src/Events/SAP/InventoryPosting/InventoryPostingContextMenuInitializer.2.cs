/*
 * Prepares the right-click menu for forms of type "1474000006" before it opens, in a fixed order.
 * The handler's own context menu manager first processes the click. A shared matrix menu
 * collection is set up if not yet ready, matrix entries are added through the manager's creation
 * manager, and the manager then finalizes the menu for the form.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [CylaLia.Core.UI.Attributes.EnableEvent("1474000006")]
    class InventoryPostingContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public InventoryPostingContextMenuInitializer()
            : base()
        {
            // Created once per handler instance, so every right-click on this form type reuses the
            // same manager.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000006")
                {
                    Form form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    // The readiness flag is static, so this setup is skipped once any caller has
                    // initialized the collection.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();

                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
                    // Called only after both the manager and the matrix helper have added their
                    // entries.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000006")
                {
                    Form form = eventInfo.CurrentForm;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
