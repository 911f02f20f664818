/*
 * Builds the right-click menu for forms of type 1474000005. Before the click, the instance's
 * ContextMenuManager prepares the menu for the clicked form. The shared MatrixContextMenuManager
 * then adds its entries through that manager's CreationManager. Finally, the menu is finalized for
 * the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using MatrixContextMenuManager = CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryOpeningBalanceContextMenuInitializer()
        {
            this._contextMenuManager = new ContextMenuManager();
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000005")
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                    // The matrix collection lives on MatrixContextMenuManager itself rather than
                    // on this instance, so this check sets it up once, on the first right-click,
                    // instead of on every click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);

                    // Finalizing runs last so that it covers entries added both by the
                    // before-click preparation and by the matrix menu setup.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000005")
                {
                    var form = eventInfo.CurrentForm;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
