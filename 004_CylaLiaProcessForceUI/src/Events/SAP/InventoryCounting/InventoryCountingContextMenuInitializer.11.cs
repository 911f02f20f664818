/*
 * Builds the right-click menu for form type "1474000001" before the menu opens. The
 * ContextMenuManager prepares the menu for the current form, and the shared matrix menu collection
 * is set up on first use. Matrix entries are then added through the manager's CreationManager, and
 * the menu is finalized.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryCounting
{
    [EnableEvent("1474000001")]
    internal class InventoryCountingContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryCountingContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // The same form-type check used in the attribute is repeated here, so the menu is
                // only built for this form.
                if (formTypeEx == "1474000001")
                {
                    var FormUID = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(FormUID, eventInfo, null);

                    // The matrix collection is static and shared, so it is initialized once and
                    // reused on later right-clicks.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // Entries must be added before FinalInitializeMenu, which completes the menu
                    // for this form.
                    MatrixContextMenuManager.InitializeContextMenuEx(FormUID.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(FormUID);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000001")
            {
                _ = eventInfo.CurrentForm;
            }
        }
    }
}
