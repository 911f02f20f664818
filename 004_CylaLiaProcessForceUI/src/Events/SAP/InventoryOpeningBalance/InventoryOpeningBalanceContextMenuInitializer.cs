/*
 * Builds the right-click context menu for forms of extended type 1474000005 before the menu is
 * shown. The before-handler hands the current form and event info to a context menu manager. It
 * then sets up the shared matrix menu collection if needed and adds matrix entries for the form
 * type through the manager's creation manager. Finally it finalizes the menu on the form. The
 * after-handler only reads the current form for the same form type.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers.Menu;
using CylaLia.Core.UI.MenuManagement;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryOpeningBalanceContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000005")
                {
                    SAPbouiCOM.Form form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    // The matrix collection is static shared state: the first right-click
                    // initializes it, and later right-clicks reuse it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    // Runs only after both the manager's own entries and the matrix entries have
                    // been added.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception ex)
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
                    SAPbouiCOM.Form form = eventInfo.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
