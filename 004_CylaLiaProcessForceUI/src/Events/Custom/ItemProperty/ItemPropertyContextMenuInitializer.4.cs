/*
 * Builds the right-click menu for the DORBEFEN_ItemPrp form through one ContextMenuManager created
 * per handler instance. Before the click, the manager is prepared for the form. Row menus are then
 * added when the iprWrdMtx matrix is clicked. Business partner relation menus are added unless the
 * form is in view or find mode. The menu is finalised last, and after the click the form goes back
 * to the manager.
 */
using CylaLia.Core.UI.Events;

using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ItemPropertyContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                var frm = eventInfo.CurrentForm;

                // This runs before any entries are added, because the matrix and relations menus
                // are created through its CreationManager; FinalInitializeMenu closes the
                // sequence.
                _contextMenuManager.BeforeRightClickEx(frm, eventInfo, null);

                if (eventInfo.ItemUID == "iprWrdMtx")
                {
                    // The shared matrix collection is set up once, on the first matrix
                    // right-click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                if (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
                    BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_ItemDetails", _contextMenuManager.CreationManager, null);
                _contextMenuManager.FinalInitializeMenu(frm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                var frm = eventInfo.CurrentForm;

                // This completes the BeforeRightClickEx call made for the same form.
                _contextMenuManager.AfterRightClickEx(frm);
            }
        }
    }
}
