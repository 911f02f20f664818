/*
 * Builds the right-click menu for forms of type "1474000001" before SAP shows it. A
 * ContextMenuManager made once per handler prepares the menu for the clicked form. The shared
 * matrix menu collection is set up on first use, and matrix entries are added through the
 * manager's CreationManager. FinalInitializeMenu then completes the menu. The after-click handler
 * does nothing further.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers.UDFs;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000001")
                {
                    SAPbouiCOM.Form form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    // The collection is reached through the type name, so it is shared state: it
                    // is built on the first right-click and reused after that.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // Entries are chosen by the form's TypeEx and added through the same
                    // CreationManager, so FinalInitializeMenu sees them when it runs next.
                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo,
                        _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000001")
                {
                    var form = eventInfo.CurrentForm;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
