/*
 * Builds the right-click context menu for the bin allocation receipt form through a
 * ContextMenuManager created in the constructor. Before the right-click, the manager prepares the
 * form and, for clicks on mtxBins, matrix entries are initialized. The menu is then finalized.
 * After the right-click, the manager's after handler runs for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using SAPbouiCOM;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    using Core.Connection;

    [EnableEvent("CT_BinAllocReceipt")]
    internal class PRBinAllocCtxMenuInit : ApplicationRightClickEvent
    {
        public PRBinAllocCtxMenuInit() : base()
        {
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            if (formTypeEx == "CT_BinAllocReceipt")
            {
                var form = eventInfo.CurrentForm;
                this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "mtxBins")
                {
                    // The matrix collection is static and set up lazily on the first matrix
                    // right-click, guarded by its initialized flag.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
                }

                // Finalization runs on every right-click of this form, whether or not the matrix
                // was clicked.
                this._contextMenuManager.FinalInitializeMenu(form);
            }

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "CT_BinAllocReceipt")
            {
                var form = eventInfo.CurrentForm;
                this._contextMenuManager.AfterRightClickEx(form);
            }
        }



    }
}
