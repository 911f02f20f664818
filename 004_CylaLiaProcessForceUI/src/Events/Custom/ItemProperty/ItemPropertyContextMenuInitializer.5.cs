/*
 * Builds the right-click menu for the item property form through one ContextMenuManager kept for
 * the handler's lifetime. Before the click, the manager prepares the menu. Matrix row entries are
 * added when the click lands on iprWrdMtx. Partner-relation entries are added unless the form is
 * in view or find mode, and then the menu is finalized. After the click, the same manager runs its
 * after step. Both handlers ignore other form types.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// The same manager instance is used by both the before and after handlers, so state set
        /// while building the menu is still there after the click.
        /// </summary>
        public ItemPropertyContextMenuInitializer() => this._contextMenuManager = new ContextMenuManager(false);

        public override void OnRightClickBefore(
          ref PContextMenuInfo eventInfo,
          bool BubbleEvent,
          string formTypeEx)
        {
            if (!(formTypeEx == "DORBEFEN_ItemPrp"))
                return;
            SAPbouiCOM.Form currentForm = eventInfo.CurrentForm;
            this._contextMenuManager.BeforeRightClickEx(currentForm, eventInfo);
            if (eventInfo.ItemUID == "iprWrdMtx")
            {
                // The matrix collection is initialized on the first matrix right-click and then
                // reused while IsMatrixCollectionInitialized reports true.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, this._contextMenuManager.CreationManager);
            }
            // Partner-relation entries are registered under the DORBEFEN_ItemDetails key with no
            // position value, and only in modes where the form can be edited.
            if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_ItemDetails", this._contextMenuManager.CreationManager, new int?());
            // Runs last, after all entries for this click are registered with the CreationManager.
            this._contextMenuManager.FinalInitializeMenu(currentForm);
        }

        public override void OnRightClickAfter(
          ref PContextMenuInfo eventInfo,
          bool BubbleEvent,
          string formTypeEx)
        {
            if (!(formTypeEx == "DORBEFEN_ItemPrp"))
                return;
            SAPbouiCOM.Form currentForm = eventInfo.CurrentForm;
            this._contextMenuManager.AfterRightClickEx(currentForm);
        }
    }
}
