/*
 * Builds the right-click menu for forms whose extended type is "1474000006". Before the menu
 * opens, the shared manager prepares it, the static matrix menu collection is built on first use,
 * matrix entries are added, and the menu is finalized.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingContextMenuInitializer : ApplicationRightClickEvent
    {

        public InventoryPostingContextMenuInitializer()
        {
            // One manager is created per handler and reused on every right-click.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000006")
                {
                    SAPbouiCOM.Form form = eventInfo.CurrentForm;

                    // Prepare, add matrix entries, then finalize, so finalizing runs after every
                    // entry is in.
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    // The matrix collection is static and built lazily, only once.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000006")
                {
                    SAPbouiCOM.Form form = eventInfo.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
