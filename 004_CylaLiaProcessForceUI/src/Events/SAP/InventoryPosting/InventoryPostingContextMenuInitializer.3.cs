/*
 * Builds the right-click context menu for forms of type 1474000006 before the click is processed.
 * The handler's ContextMenuManager is first prepared for the clicked form. The shared matrix menu
 * collection is set up on first use. Matrix entries are then added through that manager's
 * CreationManager, and the menu is finalized. The after-click handler only reads the form and does
 * nothing else.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Created once in the constructor and reused for every right-click this handler receives.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        public InventoryPostingContextMenuInitializer()
            : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000006")
                {
                    Form formBeforeRC = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(formBeforeRC, eventInfo, null);

                    // The matrix collection is static and built lazily, only on the first
                    // right-click that finds it uninitialized.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // Runs between BeforeRightClickEx and FinalInitializeMenu and passes the same
                    // manager's CreationManager, so matrix entries are in place before the menu is
                    // finalized.
                    MatrixContextMenuManager.InitializeContextMenuEx(formBeforeRC.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                    _contextMenuManager.FinalInitializeMenu(formBeforeRC);
                }
            }
            catch (Exception)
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
                    Form formAfterRC = eventInfo.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
