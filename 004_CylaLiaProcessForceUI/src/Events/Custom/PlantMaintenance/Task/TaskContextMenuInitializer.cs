/*
 * Builds the right-click context menu for forms of type "DORBEFEN_Task" through a single
 * ContextMenuManager. Before the menu opens, the manager prepares it, matrix entries are added for
 * two specific items, and the menu is finalized. After the click, the manager's after-step runs.
 * Both handlers release the form's COM reference when they finish.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
    using PostSharp.Extensibility;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_Task")]
    internal partial class TaskContextMenuInitializer : ApplicationRightClickEvent
    {
        public TaskContextMenuInitializer()
        {
            // The same manager instance serves both the before and after handlers.
            _contextMenuManager = new ContextMenuManager(false);
        }

        [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events for any other form type are ignored.
            if (formTypeEx == "DORBEFEN_Task")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    if (eventInfo.ItemUID == "DORBEFEN_TSK1" || eventInfo.ItemUID == "DORBEFEN_TSK4")
                    {
                        // The shared matrix collection is built on first use only, before
                        // InitializeContextMenuEx relies on it.
                        if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // Runs after the generic and matrix entries are added, so it sees the complete
                    // menu.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    // In finally so the COM form reference is released even if menu setup throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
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
