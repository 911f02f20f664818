/*
 * Builds the right-click menu for forms of type 1474000006. Before the menu opens, the context
 * menu manager prepares it for the current form. The matrix menu collection is then set up if it
 * has not been already, the form's matrix entries are added through the manager's creation
 * manager, and the menu is finalized.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    [ExtremeLogging]
    internal class InventoryPostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryPostingContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,string formTypeEx)
        {
            if (formTypeEx == "1474000006")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                // The collection status is checked on the MatrixContextMenuManager type itself,
                // not on this instance, so setup runs only on a right-click that finds it
                // uninitialized.
                if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                // Runs last, after the prepare and add steps above have worked on the same form.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000006")
            {
                var form = eventInfo.CurrentForm;
            }
        }
    }
}
