/*
 * Builds the right-click context menu for forms of type "DORBEFEN_Task". Before the menu opens,
 * the shared menu manager prepares it, matrix entries are added when the click is on item
 * DORBEFEN_TSK1 or DORBEFEN_TSK4, and the menu is finalized. After the click, the same manager
 * handles the form again. Both handlers release the form COM object in a finally block.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    internal class TaskContextMenuInitializer : ApplicationRightClickEvent
    {
        public TaskContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Task")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "DORBEFEN_TSK1" || eventInfo.ItemUID == "DORBEFEN_TSK4")
                    {
                        // The static matrix collection is set up lazily, on the first right-click
                        // over either matrix.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        // Matrix entries are added through the manager's CreationManager, so the
                        // finalize step below includes them.
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }

                    // Finalize runs on every right-click on this form, even when no matrix entries
                    // were added.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    // Runs even if menu building throws, so the form reference is always released.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Task")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
