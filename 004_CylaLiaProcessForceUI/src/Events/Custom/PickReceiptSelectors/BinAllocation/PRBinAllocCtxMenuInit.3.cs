/*
 * Builds the right-click menu for the CT_BinAllocReceipt form and adds matrix entries only when
 * the click lands on the mtxBins matrix. The before-click handler runs the manager's preparation,
 * then the optional matrix entries, then the final initialisation, in that order. The after-click
 * handler hands the form back to the same manager.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    [EnableEvent("CT_BinAllocReceipt")]
    class PRBinAllocCtxMenuInit : ApplicationRightClickEvent
    {
        public PRBinAllocCtxMenuInit()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            if (formTypeEx == "CT_BinAllocReceipt")
            {
                Form form = eventInfo.CurrentForm;

                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "mtxBins")
                {
                    // The matrix collection is shared and is set up once, on the first right-click
                    // that reaches the matrix.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // Registers matrix entries for this form type through the manager's creation
                    // helper, so FinalInitializeMenu below completes a menu that includes them.
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "CT_BinAllocReceipt")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
