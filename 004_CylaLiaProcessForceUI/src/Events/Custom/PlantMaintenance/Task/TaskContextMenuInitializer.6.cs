/*
 * Builds the right-click context menu for forms of type DORBEFEN_Task through one context menu
 * manager held by the handler. Before the menu opens, the manager prepares it for the clicked
 * form, matrix entries are added when certain items are clicked, and the menu is finalized. After
 * the click, the manager finishes its own handling.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuInitializer : ApplicationRightClickEvent
    {
        public TaskContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormTypes.DORBEFEN_Task)
            {
                var currentForm = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(currentForm, eventInfo);
                    // Only the items DORBEFEN_TSK1 and DORBEFEN_TSK4 get matrix entries; other
                    // items on this form get just the manager's menu.
                    if (eventInfo.ItemUID == "DORBEFEN_TSK1" || eventInfo.ItemUID == "DORBEFEN_TSK4")
                    {
                        // The matrix collection is built on the first click that needs it and
                        // reused on later ones.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                        // Runs for every clicked item, after any matrix entries were added through
                        // the creation manager.
                        _contextMenuManager.FinalInitializeMenu(currentForm);
                }
                finally
                {
                    // Released in finally so the COM form reference is freed even when menu
                    // building throws.
                    Memory.ReleaseComObject(currentForm);
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormTypes.DORBEFEN_Task)
            {
                var currentForm = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(currentForm);
                }
                finally
                {
                    Memory.ReleaseComObject(currentForm);
                }
            }
        }
    }
}
