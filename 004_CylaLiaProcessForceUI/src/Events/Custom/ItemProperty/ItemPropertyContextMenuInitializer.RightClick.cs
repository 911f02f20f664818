/*
 * Builds the right-click menu for the item property form. The constructor creates one
 * ContextMenuManager that both handlers share. Before the click, the manager starts the menu and
 * adds matrix row entries when the click is on iprWrdMtx. It adds business partner relations
 * entries when the form is not in view or find mode, then finalizes the menu. After the click, the
 * form is handed back to the same manager.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixCollectionFields;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent(PackageConstans.DORBEFEN_ItemPrp)]
    partial class ItemPropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ItemPropertyContextMenuInitializer()
        {
            // The manager is reused for every click handled by this instance, so the state set in
            // the before handler is still there in the after handler.
            _contextMenuManager = new ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);
                // The base handler runs for every form type; only the item property form goes
                // further.
                if (formTypeEx != PackageConstans.DORBEFEN_ItemPrp) return;
                var form = eventInfo.CurrentForm;

                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "iprWrdMtx")
                {
                    // The matrix collection is set up lazily on the first right-click on this
                    // matrix and is not set up again after that.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // In view or find mode no relation entries are added; in any other mode, such as
                // add or update, they are.
                if (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_ItemDetails", _contextMenuManager.CreationManager, null);
                }


                // Must come after every entry has been added through CreationManager.
                _contextMenuManager.FinalInitializeMenu(form);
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
                base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
                if (formTypeEx != PackageConstans.DORBEFEN_ItemPrp) return;

                var form = eventInfo.CurrentForm;

                // Pairs with BeforeRightClickEx on the same manager instance.
                _contextMenuManager.AfterRightClickEx(form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
