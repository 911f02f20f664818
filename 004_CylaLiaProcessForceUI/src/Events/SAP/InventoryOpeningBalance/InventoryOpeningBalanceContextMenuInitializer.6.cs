/*
 * Builds the right-click context menu for forms of type "1474000005". Before the menu opens, the
 * form goes to a ContextMenuManager, matrix entries are added through the shared
 * MatrixContextMenuManager, and the menu is then finalized. The after-click handler only reads the
 * current form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryOpeningBalanceContextMenuInitializer()
        {
            // One manager is kept per instance, so every right-click on this form type reuses it.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000005")
                {
                    var oForm = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);

                    // The matrix collection is static and built lazily on the first right-click,
                    // so it is not rebuilt on later clicks.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    // Matrix entries go through the manager's CreationManager. They must come
                    // after BeforeRightClickEx has prepared the menu and before
                    // FinalInitializeMenu closes it.
                    MatrixContextMenuManager.InitializeContextMenuEx(oForm.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                    _contextMenuManager.FinalInitializeMenu(oForm);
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
                if (formTypeEx == "1474000005")
                {
                    var oForm = eventInfo.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
