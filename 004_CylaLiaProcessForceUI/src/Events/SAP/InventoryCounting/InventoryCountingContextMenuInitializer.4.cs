/*
 * Builds the right-click menu for form type "1474000001". Before the menu opens, the context
 * manager prepares for the click. Matrix entries are then added through the manager's creation
 * step, and the menu is finalized on the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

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
                // Any other formTypeEx value leaves the menu untouched.
                if (formTypeEx == "1474000001")
                {
                    Form sapForm = eventInfo.CurrentForm;
                    // Order matters: the manager prepares this click before matrix entries go
                    // through its CreationManager, and FinalInitializeMenu runs last.
                    _contextMenuManager.BeforeRightClickEx(sapForm, eventInfo, null);
                    // The shared matrix collection is built here only while the flag reports it
                    // uninitialized, so it is created on first use.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(sapForm.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(sapForm);
                }
            }
            catch
            { throw; }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000001")
                {
                    // After the click, only the current form is read; no menu changes happen here.
                    Form sapForm = eventInfo.CurrentForm;
                }
            }
            catch 
            { throw; }
        }
    }
}
