/*
 * Builds the right-click menu for forms of type "1474000005". Before the menu opens, the handler's
 * ContextMenuManager prepares the form. The static matrix menu collection is filled on first use,
 * matrix entries for the form's type are added through the manager's CreationManager, and the menu
 * is then finalized. The after-click handler only reads the current form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.Base;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {

        public InventoryOpeningBalanceContextMenuInitializer()
        {
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
           
                if (formTypeEx == "1474000005")
                {

                    Form form = eventInfo.CurrentForm;
                    this._contextMenuManager.BeforeRightClickEx(form, eventInfo);

                    // The matrix collection is static, so it is built only while it reports itself
                    // uninitialized and later right-clicks reuse it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);


                    // The order matters: prepare, then add matrix entries, then finalize, all on
                    // the same manager instance created in the constructor.
                    this._contextMenuManager.FinalInitializeMenu(form);

                }

        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "1474000005")
                {
                    Form form = eventInfo.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

    }
}
