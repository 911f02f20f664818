/*
 * Builds the right-click menu for the bin allocation receipt form through one ContextMenuManager
 * owned by the handler. Before the menu opens, the manager's general setup runs first. The Add and
 * Delete matrix entries are added only when the click lands on the bins matrix.
 * FinalInitializeMenu then completes the menu. After the click, the same manager runs its after
 * step. PRBinAllocCtxMenuEHandler acts on those Add and Delete choices.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Factories;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.ButtonHandlers;
using System.Windows.Media.Media3D;


namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{

    [EnableEvent("CT_BinAllocReceipt")]
    class PRBinAllocCtxMenuInit : ApplicationRightClickEvent
    {

        public PRBinAllocCtxMenuInit()
        {
            // One manager is created per handler and shared by the before and after events.
            _contextMenuManager = new ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on other forms are ignored, as the handler is wired only for this
                // form type.
                if (formTypeEx != "CT_BinAllocReceipt")
                    return;

                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                if (eventInfo.ItemUID == "mtxBins")
                {
                    // The shared matrix menu setup is done only once, on the first right-click on
                    // the matrix.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // Adds the matrix entries through the manager's CreationManager, so they are
                    // part of the menu built in this call.
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                
                // Runs whether or not the click was on the matrix, so the menu is always
                // completed.
                _contextMenuManager.FinalInitializeMenu(form);
            }
            catch
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx != "CT_BinAllocReceipt")
                    return;

                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
            catch
            {
                throw;
            }
        }
    }
}
