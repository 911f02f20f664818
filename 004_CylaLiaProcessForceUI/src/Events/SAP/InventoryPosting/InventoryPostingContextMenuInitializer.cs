/*
 * Builds the right-click menu for forms whose type string is "1474000006". Before the menu opens,
 * the context menu manager prepares the form, and the shared matrix menu collection is filled
 * once. Matrix entries for the form type are then added through the manager's creation manager,
 * and the manager finalizes the menu. The after-click handler only reads the form.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryPostingContextMenuInitializer()
       {
            // The same manager instance serves every right-click this handler receives.
            _contextMenuManager = new ContextMenuManager(false);
       }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Any other form type falls through with no menu work.
                if (formTypeEx == "1474000006")
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    // The matrix collection is shared static state, so it is filled only on first
                    // use and then reused.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    // Finalizing runs after the matrix entries are added, so it sees them.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

                if (formTypeEx == "1474000006")
                {
                    var form = eventInfo.CurrentForm;
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }
    }
}
