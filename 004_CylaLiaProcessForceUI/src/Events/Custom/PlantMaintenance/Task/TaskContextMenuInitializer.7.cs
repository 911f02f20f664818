/*
 * Builds the right-click menu for the DORBEFEN_Task form: before the menu opens, the shared
 * context menu manager prepares it, matrix entries are added for clicks on DORBEFEN_TSK1 or
 * DORBEFEN_TSK4, and the menu is finalized; after the click, the same manager handles the result.
 * Other form types are ignored, and the form is held in a FormAllocationGuard during each handler.
 */
using CylaLia.Core.DI.Table;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuInitializer : ApplicationRightClickEvent
    {
        public TaskContextMenuInitializer()
        {
            // One manager per initializer instance, so the before and after handlers work with the
            // same menu state.
            _contextMenuManager = new ContextMenuManager();
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Task")
            {
                var _form = eventInfo.CurrentForm;
                using (var allocatedForm = new Core.DI.Tools.Memory.FormAllocationGuard(ref _form))
                {
                    _contextMenuManager.BeforeRightClickEx(_form, eventInfo);
                    if (eventInfo.ItemUID == "DORBEFEN_TSK1" || eventInfo.ItemUID == "DORBEFEN_TSK4")
                    {
                        // The matrix collection is built on the first matrix right-click and
                        // reused after that.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // Runs after any matrix entries are added, so they are part of the finalized
                    // menu.
                    _contextMenuManager.FinalInitializeMenu(_form);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Task")
            {
                var _form = eventInfo.CurrentForm;
                using (var allocatedForm = new Core.DI.Tools.Memory.FormAllocationGuard(ref _form))
                {
                    _contextMenuManager.AfterRightClickEx(_form);
                }
            }
        }
    }
}
