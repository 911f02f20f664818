/*
 * Builds the right-click menu for form type "1474000001" before it is shown. The handler's own
 * ContextMenuManager prepares the menu first. The shared matrix menu collection is then built if
 * needed, and matrix entries are added through the manager's CreationManager. FinalInitializeMenu
 * is called last, after entries from both sources are in place.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.PostSharp.Logging;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    [Log(AttributePriority = 1)]
    internal class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            _contextMenuManager = new Helpers.ContextMenu.ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Other form types reaching this handler are ignored.
            if (formTypeEx == "1474000001")
            {
                Form form = eventInfo.CurrentForm;

                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                // The collection is built on the first right-click only, and later clicks reuse
                // it.
                if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                }
                Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                Form form = eventInfo.CurrentForm;
            }
        }
    }
}
