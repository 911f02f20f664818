/*
 * Builds the right-click context menu for form type "1474000005" in three steps. The shared
 * ContextMenuManager is prepared with the form and event info. Matrix entries are then added
 * through its CreationManager. Finally, the menu is completed for the form.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    using SAPbouiCOM;

    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryOpeningBalanceContextMenuInitializer()
        {
            // One manager is created per handler instance and reused for every right-click it
            // handles.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000005")
            {
                Form curForm = eventInfo.CurrentForm;
                this._contextMenuManager.BeforeRightClickEx(curForm, eventInfo, null);
                // The matrix collection is static state, built on the first right-click and reused
                // afterwards.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // This step runs between BeforeRightClickEx and FinalInitializeMenu, so its
                // entries go into the menu being prepared.
                MatrixContextMenuManager.InitializeContextMenuEx(curForm.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
                this._contextMenuManager.FinalInitializeMenu(curForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000005")
            {
                var form = eventInfo.CurrentForm;
            }
        }
    }
}
