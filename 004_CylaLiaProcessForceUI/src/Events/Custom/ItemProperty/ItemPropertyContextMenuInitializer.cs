/*
 * Builds the right-click context menu for "DORBEFEN_ItemPrp" forms through one ContextMenuManager
 * owned by each instance. Before the right click it opens the menu and adds matrix row entries
 * when the click is on the "iprWrdMtx" matrix. It also adds business partner relations entries
 * unless the form is in view or find mode, then finalizes the menu. After the click it hands the
 * form back to the same manager.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Services;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Services.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Services;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
   internal class ItemPropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ItemPropertyContextMenuInitializer() : base()
        {
            // The before and after right-click handlers share this one manager.
            _contextMenuManager = new ContextMenuManager(false);
        }


        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {

                SAPbouiCOM.Form oForm = eventInfo.CurrentForm;
                // BeforeRightClickEx runs first and FinalInitializeMenu last, and every entry is
                // added through the manager's CreationManager between them.
                _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);
                if (eventInfo.ItemUID == "iprWrdMtx")
                {
                    // The matrix collection is set up lazily on the first right click over the
                    // matrix, and later clicks skip it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo,_contextMenuManager.CreationManager);
                }
                // In view or find mode no business partner relations entries are added. In any
                // other mode they are registered under "DORBEFEN_ItemDetails".
                if (eventInfo.CurrentForm.Mode!=BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_ItemDetails",_contextMenuManager.CreationManager, null);
                }
                _contextMenuManager.FinalInitializeMenu(oForm);
                
            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                Form oForm = eventInfo.CurrentForm;
                // This completes the cycle that OnRightClickBefore opened for the same form type.
                _contextMenuManager.AfterRightClickEx(oForm);
            }
        }
    }
}
